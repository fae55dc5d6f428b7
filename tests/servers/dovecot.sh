#!/usr/bin/env bash
# Starts (or with "stop" ends) a private dovecot on 127.0.0.1: POP3 on 47310, IMAP on 47311,
# users user1 to user8 with password "secret", each with the maildir $BASE/mail/<user>.
set -euo pipefail
BASE=${POPCON_TEST_SERVERS:-/tmp/popcon-test-servers}/dovecot
if [ "${1:-start}" = stop ]; then
  [ -f "$BASE/dovecot.conf" ] && dovecot -c "$BASE/dovecot.conf" stop 2>/dev/null || true
  exit 0
fi
mkdir -p "$BASE/run"
for u in user1 user2 user3 user4 user5 user6 user7 user8; do mkdir -p "$BASE/mail/$u"/{new,cur,tmp}; done
# dovecot runs no login or mail process as root: as root, they run as Debian's dovecot users
if [ "$(id -u)" = 0 ]; then me=dovecot; grp=dovecot; login=dovenull; else me=$(id -un); grp=$(id -gn); login=$me; fi
chown -R "$me:$grp" "$BASE/mail"
chmod -R a+rwX "$BASE/mail"
for u in user1 user2 user3 user4 user5 user6 user7 user8; do echo "$u:{PLAIN}secret:$(id -u "$me"):$(id -g "$me")::$BASE/mail/$u"; done > "$BASE/users"
cat > "$BASE/dovecot.conf" <<CONF
protocols = pop3 imap
listen = 127.0.0.1
base_dir = $BASE/run
state_dir = $BASE/run
log_path = $BASE/dovecot.log
ssl = no
disable_plaintext_auth = no
auth_mechanisms = plain login
default_internal_user = $me
default_internal_group = $grp
default_login_user = $login
mail_location = maildir:~
first_valid_uid = 0
pop3_uidl_format = %08Xu%08Xv
passdb {
  driver = passwd-file
  args = $BASE/users
}
userdb {
  driver = passwd-file
  args = $BASE/users
}
service pop3-login {
  inet_listener pop3 {
    port = 47310
  }
}
service imap-login {
  inet_listener imap {
    port = 47311
  }
}
service anvil {
  chroot =
}
service imap-login {
  chroot =
}
service pop3-login {
  chroot =
}
CONF
dovecot -c "$BASE/dovecot.conf" stop 2>/dev/null || true
sleep 0.5
dovecot -c "$BASE/dovecot.conf"
for i in $(seq 50); do (exec 3<>/dev/tcp/127.0.0.1/47311) 2>/dev/null && exit 0; sleep 0.2; done
echo "dovecot did not start" >&2; cat "$BASE/dovecot.log" >&2; exit 1
