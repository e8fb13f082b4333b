#!/usr/bin/env python3
# Stand-in for the 1500c's CCIQ light and paper-sensor board on its serial line: answers the byte
# protocol AuroraCCIQProgramming speaks (status, LED levels, sensor timing) on a pseudo-terminal.
# Usage: python3 stubs/cciq-responder.py [link]   (default link /tmp/fentaren-cciq, the default of
# the CCIQPortName setting). The link points at the pty's slave side; stop it with Ctrl-C or kill.
import os, pty, signal, sys, tty

link = sys.argv[1] if len(sys.argv) > 1 else '/tmp/fentaren-cciq'
master, slave = pty.openpty()
tty.setraw(slave)  # no echo, no line editing; the slave fd stays open so the master never sees EIO
if os.path.lexists(link):
    os.unlink(link)
os.symlink(os.ttyname(slave), link)


def stop(*_):
    if os.path.islink(link):
        os.unlink(link)
    sys.exit(0)


signal.signal(signal.SIGTERM, stop)
signal.signal(signal.SIGINT, stop)
print('CCIQ responder on', link, '->', os.ttyname(slave), flush=True)

led = {0x08: 125, 0x04: 182, 0x02: 125, 0x01: 182}  # top white, top IR, bottom white, bottom IR
timing = {1: 30, 2: 40, 3: 50, 4: 60}  # top lead, top trail, bottom lead, bottom trail
status = [0x07, 0x00]  # top head, bottom head, lamp power OK; fan OK


def reply(data):
    os.write(master, bytes(data) + b'\x06')


def answer(cmd, sub, val):
    if cmd == 0xF2 and sub in led:
        led[sub] = val
        reply([])
    elif cmd == 0xF3 and sub in timing:
        timing[sub] = val
        reply([])
    elif cmd == 0xFC and sub == 0x00:
        reply(b'\x00CCIQ stand-in 1.0')
    elif cmd == 0xFC and sub == 0x01:
        reply([0x07, 0x00, 0x0F, led[0x08], led[0x04], led[0x02], led[0x01]])
    elif cmd == 0xFC and sub == 0x02:
        reply([0x05, timing[1], timing[2], timing[3], timing[4]])
    elif cmd == 0xFC and sub == 0x03:
        reply([0x03] + status)


buf = bytearray()
while True:
    buf += os.read(master, 256)
    while buf:
        # a frame is a command byte 0xFn, then low/high nibbles tagged 0xDn/0xEn (sub, then value)
        if buf[0] & 0xF0 != 0xF0:
            del buf[0]
            continue
        n = 3 if buf[0] == 0xFC else 5
        if len(buf) < n:
            break
        frame = buf[:n]
        if any(b & 0xF0 != (0xD0, 0xE0)[i % 2] for i, b in enumerate(frame[1:])):
            del buf[0]
            continue
        del buf[:n]
        sub = (frame[1] & 0x0F) | (frame[2] & 0x0F) << 4
        val = (frame[3] & 0x0F) | (frame[4] & 0x0F) << 4 if n == 5 else 0
        answer(frame[0], sub, val)
