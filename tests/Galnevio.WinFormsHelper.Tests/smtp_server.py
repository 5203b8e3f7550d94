#!/usr/bin/python3
"""SMTP server for the e-mail tests: aiosmtpd on 127.0.0.1:<port> with optional STARTTLS from a self-signed
certificate for localhost (written to <dir>/cert.pem), AUTH for one user, and a maildir in <dir>/mail.
Usage: smtp_server.py <port> <dir> <user> <password>. Prints "ready" once it listens; stops when stdin closes."""
import os, ssl, subprocess, sys
from aiosmtpd.controller import Controller
from aiosmtpd.handlers import Mailbox
from aiosmtpd.smtp import AuthResult, LoginPassword

port, folder, user, password = int(sys.argv[1]), sys.argv[2], sys.argv[3].encode(), sys.argv[4].encode()
cert, key = os.path.join(folder, "cert.pem"), os.path.join(folder, "key.pem")
subprocess.run(["openssl", "req", "-x509", "-newkey", "rsa:2048", "-nodes", "-days", "2", "-subj", "/CN=localhost",
                "-keyout", key, "-out", cert], check=True, capture_output=True)
context = ssl.create_default_context(ssl.Purpose.CLIENT_AUTH)
context.set_ciphers("DEFAULT@SECLEVEL=0")
context.load_cert_chain(cert, key)


def authenticator(server, session, envelope, mechanism, auth_data):
    ok = isinstance(auth_data, LoginPassword) and auth_data.login == user and auth_data.password == password
    return AuthResult(success=ok, handled=False)


controller = Controller(Mailbox(os.path.join(folder, "mail")), hostname="127.0.0.1", port=port,
                        tls_context=context, require_starttls=False, authenticator=authenticator)
controller.start()
print("ready", flush=True)
sys.stdin.read()
controller.stop()
