#!/usr/bin/env bash
# Stand-in domain controller: `slapd.sh start` loads slapd.conf, ad.schema and domain.ldif from this
# folder into a fresh database under /tmp/dalvario-ldap and starts Debian's slapd on the address of
# DALVARIO_LDAP_SERVER (host:port, default 127.0.0.1:10389), the setting the System.DirectoryServices
# stand-in reads; it does nothing when the slapd it started is still running. `slapd.sh stop` stops it.
set -u
cd "$(dirname "$0")"
dir=/tmp/dalvario-ldap
pid=$dir/slapd.pid
case "${1:-}" in
start)
	if [ -f "$pid" ] && kill -0 "$(cat "$pid")" 2>/dev/null; then exit 0; fi
	rm -rf "$dir" && mkdir -p "$dir/db" || exit 1
	/usr/sbin/slapadd -q -f slapd.conf -l domain.ldif || exit 1
	/usr/sbin/slapd -f slapd.conf -h "ldap://${DALVARIO_LDAP_SERVER:-127.0.0.1:10389}/" || exit 1
	for i in $(seq 50); do [ -f "$pid" ] && exit 0; sleep 0.1; done
	echo "slapd did not start" >&2; exit 1
	;;
stop)
	[ -f "$pid" ] || exit 0
	p=$(cat "$pid")
	kill "$p" 2>/dev/null
	while [ -f "$pid" ] && kill -0 "$p" 2>/dev/null; do sleep 0.1; done
	rm -f "$pid"
	;;
*)
	echo "usage: $0 start|stop" >&2; exit 2
	;;
esac
