#!/usr/bin/env bash
# Stand-in for the scanner utilities' installer: writes into Mono's registry the values that
# FentaRen reads (both scanners installed, and the root folder of the scanner files).
# Usage: bash stubs/setup-registry.sh [root folder]   (default: ~/Scanner)
set -e
root=${1:-$HOME/Scanner}
mkdir -p "$root"
# Mono's C# shell now and then crashes on its way out; the values are written again then.
for try in 1 2 3; do
  csharp -e '
  Microsoft.Win32.Registry.SetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\WOW6432Node\Renvivik\Prisma Scanner Utilities", "i700cInstalled", "1");
  Microsoft.Win32.Registry.SetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\WOW6432Node\Renvivik\Prisma Scanner Utilities", "i1500cInstalled", "1");
  Microsoft.Win32.Registry.SetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Wow6432Node\Renvivik", "RootDirectory", "'"$root"'");
  ' && break
done
echo "Registry values written; RootDirectory = $root"
