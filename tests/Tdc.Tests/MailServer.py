#!/usr/bin/env python3
"""Test helper: a minimal POP3 server over a folder of .eml files (sorted by name, one account)
and an SMTP sink that saves each message it gets as <sink>/<n>.eml with its recipients first.

Usage: MailServer.py POP_PORT SMTP_PORT MAILBOX SINK USER PASSWORD (prints "ready" once listening)
"""
import base64
import os
import socketserver
import sys
import threading

pop_port, smtp_port, mailbox, sink, user, password = sys.argv[1:7]


class Pop3(socketserver.StreamRequestHandler):
    def send(self, text):
        self.wfile.write((text + "\r\n").encode())

    def handle(self):
        self.send("+OK ready")
        names, given = [], ""
        for line in self.rfile:
            cmd, _, arg = line.decode().strip().partition(" ")
            cmd = cmd.upper()
            msgs = [open(os.path.join(mailbox, n), "rb").read() for n in names]
            if cmd == "CAPA":
                self.send("+OK\r\nUSER\r\nTOP\r\n.")
            elif cmd == "USER":
                given = arg
                self.send("+OK")
            elif cmd == "PASS":
                if given == user and arg == password:
                    names = sorted(os.listdir(mailbox))
                    self.send("+OK logged in")
                else:
                    self.send("-ERR [AUTH] wrong user name or password")
            elif cmd == "STAT":
                self.send("+OK %d %d" % (len(msgs), sum(map(len, msgs))))
            elif cmd in ("RETR", "TOP"):
                text = msgs[int(arg.split()[0]) - 1].decode().replace("\r\n", "\n")
                if cmd == "TOP":
                    text = text.split("\n\n")[0] + "\n"
                body = "\r\n".join("." + l if l.startswith(".") else l for l in text.split("\n"))
                self.send("+OK\r\n" + body + "\r\n.")
            elif cmd == "QUIT":
                self.send("+OK bye")
                return
            else:
                self.send("-ERR unknown")


class Smtp(socketserver.StreamRequestHandler):
    def send(self, text):
        self.wfile.write((text + "\r\n").encode())

    def handle(self):
        self.send("220 sink ready")
        to = []
        for line in self.rfile:
            cmd = line.decode().strip()
            verb = cmd[:4].upper()
            if verb == "EHLO":
                self.send("250-sink\r\n250 AUTH PLAIN")
            elif verb == "AUTH":
                ok = base64.b64decode(cmd.split()[-1]).split(b"\0")[1:] == [user.encode(), password.encode()]
                self.send("235 ok" if ok else "535 wrong password")
            elif verb == "RCPT":
                to.append(cmd.split(":", 1)[1].strip(" <>"))
                self.send("250 ok")
            elif verb == "DATA":
                self.send("354 go on")
                data = b"".join(iter(lambda: self.rfile.readline(), b".\r\n"))
                with open(os.path.join(sink, "%d.eml" % len(os.listdir(sink))), "wb") as f:
                    f.write(("To: " + ",".join(to) + "\r\n").encode() + data)
                to = []
                self.send("250 stored")
            elif verb == "QUIT":
                self.send("221 bye")
                return
            else:
                self.send("250 ok")


for port, handler in ((pop_port, Pop3), (smtp_port, Smtp)):
    server = socketserver.ThreadingTCPServer(("127.0.0.1", int(port)), handler)
    server.daemon_threads = True
    threading.Thread(target=server.serve_forever, daemon=True).start()
print("ready", flush=True)
sys.stdin.read()
