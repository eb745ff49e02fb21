#!/bin/sh
# Setup step standing in for the Windows installer's file association: registers the HKCR key
# "ThermaPalm Basic+ file\shell\open\command" whose default value is the command that opens a .tpb
# file in ThermaPalm Basic+ ("<path>\ThermaPalmBasic+.exe" "%1"). Sync's "Reconfigure" reads it to
# start Basic+ with -doConfigure. Mono keeps HKCR under $MONO_REGISTRY_PATH/ClassesRoot (default
# /etc/mono/registry), one folder per key (names in lower case) holding values.xml.
# It also makes, as the installer does, the shared data folder "ThermaPalm Basic+\Data Files" under
# the common application data folder (Mono's is /usr/share), where Load and Save open, and lets
# users write in it.
set -eu
exe="$(cd "$(dirname "$0")/../bin" && pwd)/ThermaPalmBasic+.exe"
key="${MONO_REGISTRY_PATH:-/etc/mono/registry}/ClassesRoot/thermapalm basic+ file/shell/open/command"
mkdir -p "$key"
value=$(printf '"%s" "%%1"' "$exe" | sed -e 's/&/\&amp;/g' -e 's/</\&lt;/g' -e 's/>/\&gt;/g' -e 's/"/\&quot;/g')
printf '<values>\n<value name=""\ntype="string">%s</value>\n</values>\n' "$value" > "$key/values.xml"
echo "Registered: $exe"
data="/usr/share/ThermaPalm Basic+/Data Files"
mkdir -p "$data"
chmod a+rwx "$data"
echo "Data folder: $data"
