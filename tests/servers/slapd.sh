#!/usr/bin/env bash
# Starts (or with "stop" ends) a private OpenLDAP directory on ldap://127.0.0.1:47389/ with the base
# dc=corp,dc=test: a user with a mailbox (known@corp.test, alias@corp.test) and a contact without
# one (contact@corp.test), from directory.ldif.
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
BASE=${POPCON_TEST_SERVERS:-/tmp/popcon-test-servers}/slapd
[ -f "$BASE/slapd.pid" ] && kill "$(cat "$BASE/slapd.pid")" 2>/dev/null && sleep 0.5 || true
[ "${1:-start}" = stop ] && exit 0
rm -rf "$BASE" && mkdir -p "$BASE/db"
cat > "$BASE/slapd.conf" <<CONF
include /etc/ldap/schema/core.schema
include /etc/ldap/schema/cosine.schema
include /etc/ldap/schema/inetorgperson.schema
include $here/exchange.schema
modulepath /usr/lib/ldap
moduleload back_mdb
pidfile $BASE/slapd.pid
database mdb
suffix "dc=corp,dc=test"
rootdn "cn=admin,dc=corp,dc=test"
rootpw secret
directory $BASE/db
CONF
slapadd -f "$BASE/slapd.conf" -l "$here/directory.ldif" 2>/dev/null
slapd -f "$BASE/slapd.conf" -h ldap://127.0.0.1:47389/
for i in $(seq 50); do (exec 3<>/dev/tcp/127.0.0.1/47389) 2>/dev/null && exit 0; sleep 0.2; done
echo "slapd did not start" >&2; exit 1
