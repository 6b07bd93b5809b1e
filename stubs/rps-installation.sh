#!/usr/bin/env bash
# Stand-in installation of RPS to try the service pack against: the real application can't be had here.
# Usage: bash stubs/rps-installation.sh DIR [VERSION]
# Lays out in DIR/registry a Mono registry store (point MONO_REGISTRY_PATH at it) holding the key
# SOFTWARE\Ixdalin\RPS\Setup with RPSPath = DIR/RPS and VERSION (6.02 unless given), and the folder
# DIR/RPS with RAMV/Bin/RAMVMain.exe (700 KB), RAMVMain.exe.manifest, RAMVMain.exe.config and an empty Logs/.
set -e
dir=$(realpath -m "$1")
key=$dir/registry/LocalMachine/software/ixdalin/rps/setup
bin=$dir/RPS/RAMV/Bin
mkdir -p "$key" "$bin" "$dir/RPS/Logs"
cat > "$key/values.xml" <<EOF
<values>
<value name="RPSPath"
type="string">$dir/RPS</value>
<value name="VERSION"
type="string">${2:-6.02}</value>
</values>
EOF
head -c 716800 /dev/zero > "$bin/RAMVMain.exe"
echo '<assembly/>' > "$bin/RAMVMain.exe.manifest"
echo '<configuration/>' > "$bin/RAMVMain.exe.config"
