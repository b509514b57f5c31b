#!/usr/bin/env python3
"""Stand-in for the sign-in service (an OAuth 2.0 authority) on https://localhost:PORT.

GET  /<tenant>/oauth2/v2.0/authorize answers a form that posts code, state and client_info to the
     redirect_uri at once (MSAL asks response_mode=form_post); with --deny it posts
     error=access_denied instead.
POST /<tenant>/oauth2/v2.0/token answers bearer, refresh and unsigned id tokens for the user being
     signed in: the login_hint, else --user.

A self-signed certificate for localhost is made at start in --cert-dir (openssl).
usage: signin.py [--port 8443] [--cert-dir DIR] [--user ADDRESS] [--deny]
"""
import argparse, base64, html, http.server, json, os, ssl, subprocess, time, urllib.parse, uuid

parser = argparse.ArgumentParser()
parser.add_argument("--port", type=int, default=8443)
parser.add_argument("--cert-dir", default=os.path.join(os.path.dirname(os.path.abspath(__file__)), "cert"))
parser.add_argument("--user", default="alice@example.com")
parser.add_argument("--deny", action="store_true")
options = parser.parse_args()


def b64url(data):
    return base64.urlsafe_b64encode(data).rstrip(b"=").decode()


def unb64url(text):
    return base64.urlsafe_b64decode(text + "=" * (-len(text) % 4)).decode()


def ids(user):
    """Stable object and tenant ids for a user."""
    return str(uuid.uuid5(uuid.NAMESPACE_URL, "user:" + user.lower())), str(uuid.uuid5(uuid.NAMESPACE_URL, "tenant"))


class Handler(http.server.BaseHTTPRequestHandler):
    def send(self, status, body, content_type):
        data = body.encode()
        self.send_response(status)
        self.send_header("Content-Type", content_type)
        self.send_header("Content-Length", str(len(data)))
        self.end_headers()
        self.wfile.write(data)

    def do_GET(self):
        url = urllib.parse.urlsplit(self.path)
        query = dict(urllib.parse.parse_qsl(url.query))
        if not url.path.endswith("/oauth2/v2.0/authorize"):
            return self.send(404, json.dumps({"error": "not_found"}), "application/json")
        user = query.get("login_hint") or options.user
        uid, utid = ids(user)
        if options.deny:
            fields = {"error": "access_denied", "error_description": "The user denied the sign-in.", "state": query.get("state", "")}
        else:
            fields = {"code": b64url(json.dumps({"user": user, "client_id": query.get("client_id")}).encode()),
                      "state": query.get("state", ""),
                      "client_info": b64url(json.dumps({"uid": uid, "utid": utid}).encode())}
        inputs = "".join('<input type="hidden" name="%s" value="%s">' % (html.escape(k), html.escape(v)) for k, v in fields.items())
        self.send(200, '<html><body onload="document.forms[0].submit()"><form method="post" action="%s">%s</form></body></html>'
                  % (html.escape(query.get("redirect_uri", "")), inputs), "text/html")

    def do_POST(self):
        length = int(self.headers.get("Content-Length", 0))
        form = dict(urllib.parse.parse_qsl(self.rfile.read(length).decode()))
        if not self.path.split("?")[0].endswith("/oauth2/v2.0/token"):
            return self.send(404, json.dumps({"error": "not_found"}), "application/json")
        grant = json.loads(unb64url(form.get("code") or form.get("refresh_token", "")))
        user = grant["user"]
        uid, utid = ids(user)
        now = int(time.time())
        tenant = self.path.split("/")[1]
        id_token = ".".join([b64url(b'{"alg":"none","typ":"JWT"}'), b64url(json.dumps({
            "aud": form.get("client_id", grant.get("client_id")), "iss": "https://localhost:%d/%s/v2.0" % (options.port, utid),
            "iat": now, "nbf": now, "exp": now + 3600, "name": user.split("@")[0], "oid": uid, "sub": uid, "tid": utid,
            "preferred_username": user, "ver": "2.0"}).encode()), ""])
        print("token issued for", user, "tenant", tenant, flush=True)
        self.send(200, json.dumps({
            "token_type": "Bearer", "scope": form.get("scope", "user.read"), "expires_in": 3600, "ext_expires_in": 3600,
            "access_token": b64url(os.urandom(24)), "refresh_token": b64url(json.dumps(grant).encode()),
            "id_token": id_token, "client_info": b64url(json.dumps({"uid": uid, "utid": utid}).encode())}), "application/json")


os.makedirs(options.cert_dir, exist_ok=True)
certificate, key = os.path.join(options.cert_dir, "localhost.pem"), os.path.join(options.cert_dir, "localhost.key")
subprocess.run(["openssl", "req", "-x509", "-newkey", "rsa:2048", "-nodes", "-days", "2", "-subj", "/CN=localhost",
                "-addext", "subjectAltName=DNS:localhost", "-keyout", key, "-out", certificate], check=True, capture_output=True)
subprocess.run(["openssl", "rehash", options.cert_dir], check=True, capture_output=True)
server = http.server.ThreadingHTTPServer(("localhost", options.port), Handler)
context = ssl.SSLContext(ssl.PROTOCOL_TLS_SERVER)
context.load_cert_chain(certificate, key)
server.socket = context.wrap_socket(server.socket, server_side=True)
print("sign-in stand-in on https://localhost:%d%s" % (options.port, " (refusing)" if options.deny else ""), flush=True)
server.serve_forever()
