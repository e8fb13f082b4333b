#!/usr/bin/env bash
# Stand-in for a real serial port on this machine: lets Mono's System.IO.Ports.SerialPort open the
# pseudo-terminal of stubs/cciq-responder.py. Mono 6.8 sets DTR/RTS on Open and gives up when the
# kernel (5.13 and later) answers a pty's modem-line ioctl with ENOTTY; a pty has no modem lines,
# so this maps that one call (set_signal) to a harmless one in the user's Mono config.
# Usage: bash stubs/setup-serial-pty.sh   (writes ~/.mono/config, or adds to it)
set -e
cfg=$HOME/.mono/config
entry='	<dllmap dll="MonoPosixHelper">
		<dllentry dll="libMonoPosixHelper.so" name="set_signal" target="is_baud_rate_legal"/>
	</dllmap>'
mkdir -p "$HOME/.mono"
if [ ! -f "$cfg" ]; then
  printf '<configuration>\n%s\n</configuration>\n' "$entry" > "$cfg"
elif ! grep -q set_signal "$cfg"; then
  python3 - "$cfg" "$entry" <<'EOF'
import sys
p, e = sys.argv[1], sys.argv[2]
s = open(p).read()
open(p, 'w').write(s.replace('</configuration>', e + '\n</configuration>', 1))
EOF
fi
echo "Mono serial ports may now open a pty ($cfg)"
