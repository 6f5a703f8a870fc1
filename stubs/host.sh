#!/usr/bin/env bash
# Stand-in host: gives this machine, as root, what Windows and the company's servers give the program:
# the system folder and the registry's Run key it writes to, the server names it calls pointed at this
# machine, a CA that Mono trusts for them, and the portal stand-in on 127.0.0.1:443. Idempotent.
set -eu
here=$(cd "$(dirname "$0")" && pwd)
state=$here/.state
mkdir -p "$state" /windows/System32 /etc/mono/registry/LocalMachine/software/microsoft/windows/currentversion/run

for name in google.com portal.example accounts.example mirror.example vpn.example; do
  grep -q "^127\.0\.0\.1 $name\$" /etc/hosts || echo "127.0.0.1 $name" >> /etc/hosts
done

# The CA gets a name of its own: Mono takes a CA from its store by name, and an older one may be there.
if [ ! -f "$state/portal.crt" ]; then
  openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj "/CN=Stand-in CA $(date +%s%N)" \
    -keyout "$state/ca.key" -out "$state/ca.crt" 2> /dev/null
  openssl req -newkey rsa:2048 -nodes -subj "/CN=portal.example" \
    -keyout "$state/portal.key" -out "$state/portal.csr" 2> /dev/null
  printf 'subjectAltName=DNS:portal.example,DNS:accounts.example,DNS:mirror.example\n' > "$state/portal.ext"
  openssl x509 -req -days 825 -in "$state/portal.csr" -CA "$state/ca.crt" -CAkey "$state/ca.key" \
    -CAcreateserial -extfile "$state/portal.ext" -out "$state/portal.crt" 2> /dev/null
fi
cert-sync --quiet "$state/ca.crt"

answers() { (exec 3<> /dev/tcp/127.0.0.1/443) 2> /dev/null; }
if ! answers; then
  setsid nohup python3 "$here/portal/portal.py" "$state/portal.crt" "$state/portal.key" >> "$state/portal.log" 2>&1 < /dev/null &
  for _ in $(seq 50); do answers && break; sleep 0.2; done
  answers
fi
