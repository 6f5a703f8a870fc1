#!/usr/bin/env python3
"""Stand-in for the company's portal (portal.example, mirror.example) and account server
(accounts.example): answers the program's POSTs from data.json, read at each request, and keeps
the MAC bindings it makes while it runs. Usage: portal.py CERT KEY"""
import http.server
import json
import os
import ssl
import sys
import urllib.parse

HERE = os.path.dirname(os.path.abspath(__file__))
bound = {}  # username -> the MAC bound to it while this server runs


class Portal(http.server.BaseHTTPRequestHandler):
    def do_POST(self):
        body = self.rfile.read(int(self.headers.get("Content-Length", 0))).decode()
        form = dict(urllib.parse.parse_qsl(body, keep_blank_values=True))
        with open(os.path.join(HERE, "data.json")) as f:
            data = json.load(f)
        if self.path == "/check_vpn_user.php":
            account = data["accounts"].get(form.get("user_vpn"))
            if not account or account["password"] != form.get("user_pass"):
                answer = "0"
            else:
                answer = "2" if account.get("suspended") else "1"
        elif self.path == "/get_dns.php":
            answer = data["servers"].get(form.get("user_dns"), "")
        elif self.path == "/save_mac.php":
            user = form.get("user_dns")
            account = data["accounts"].get(user)
            if not account or account.get("suspended"):
                answer = "3"
            elif user in bound or "mac" in account:
                answer = bound.get(user, account.get("mac"))
            else:
                bound[user] = form.get("user_mac", "")
                answer = "0"
        elif self.path == "/get_new_update.php":
            answer = data["version"]
        else:
            return self.send_error(404)
        self.reply(answer.encode())

    def do_GET(self):
        name = urllib.parse.unquote(self.path.split("/downloads/", 1)[-1])
        path = os.path.join(HERE, "downloads", os.path.basename(name))
        if not self.path.startswith("/downloads/") or not os.path.isfile(path):
            return self.send_error(404)
        with open(path, "rb") as f:
            self.reply(f.read())

    def reply(self, body):
        self.send_response(200)
        self.send_header("Content-Length", str(len(body)))
        self.end_headers()
        self.wfile.write(body)


if __name__ == "__main__":
    server = http.server.ThreadingHTTPServer(("127.0.0.1", 443), Portal)
    context = ssl.SSLContext(ssl.PROTOCOL_TLS_SERVER)
    context.load_cert_chain(sys.argv[1], sys.argv[2])
    server.socket = context.wrap_socket(server.socket, server_side=True)
    server.serve_forever()
