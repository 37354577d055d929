#!/usr/bin/env python3
"""Stand-in for the web services the program calls, which cannot be reached from here.

One small HTTP server on 127.0.0.1. It keeps what it receives in its data folder and answers as
the program's code expects:
  POST /v2/observations/   SMART observations (a JSON array, header "apikey"): stored as
                           smart/<apikey>-<n>.json; answers 201 with the number stored.
  POST /argosDws/services/DixService
                           Argos web service (CLS DixService), SOAP 1.1 envelopes. The
                           operation is the request element of the body: platformListRequest
                           (getPlatformList) or xmlRequest (getXml, with programNumber and a
                           period of startDate/endDate, or nbDaysFromNow; 20 days without either).
                           Accounts are argos/accounts.json: {"<username>": {"password": "...",
                           "programs": ["<program>", ...]}}; a program's data is argos/<program>.xml
                           in the Argos XML shape (data/program/platform/satellitePass...). A
                           wrong username or password answers a SOAP fault (HTTP 500,
                           "Authentication error"). Otherwise the answer's <return> holds the XML
                           text, escaped: the platform list (data/program/programNumber +
                           platform/platformId), or the program's data with only the passes of
                           the period (by bestMsgDate, else the location or message dates),
                           "<errors><error code="4">no data</error></errors>" when none are.
  GET  /<path>             a file of the data folder (update and alert files).
  POST /get.php            ZennetiaWeb sync (a DownloadRequestXml body, any content type),
                           answered from zennetiaweb/<user>.json: {"password": ..., "globalstar":
                           {"messages": [[rowId, esn, unixTime, "HEX"], ...], "transmitters":
                           [{"AccessId": n, "TransmitterId": n, "UpdateTime": "yyyy-MM-dd
                           HH:mm:ss", "Esn": ..., "Model": ..., "Ctn": ..., "TPPProgrammingTime":
                           n, ... every child of a reply-10 Transmitter}]}, "iridium": the same
                           with "Imei" for "Esn"}. Requests 8/9/10 read the Globalstar part,
                           11/12/13 the Iridium part: 8/11 the message rows after RowId plus all
                           rows of transmitters shared after AccessId, paged by LimitOffset and
                           LimitRows; 9/12 the list of programming records; 10/13 the records
                           updated since TransmitterUpdateTime or shared after AccessId, paged.
                           ResultCode 2 for an unknown user, 3 for a wrong password (the password
                           is compared as base64 SHA-256 without '=').
  POST /emaildownload.php  Zennetia Web e-mail download (Globalstar/Iridium data of a web account),
                           from zennetiaweb-email/<user>.json; see email_download below.
  POST /linc/              LiNC (JouBeh) Iridium messages, from linc/<user>.json.
The program's service addresses are settings whose defaults are the real addresses; a try points
them here, e.g. AppSettings.SmartIntegrateApiUrl = http://127.0.0.1:<port>/v2/observations/.

Usage: server.py [--port N] [--data FOLDER]
"""
import argparse
import base64
import calendar
import datetime
import hashlib
import json
import os
import re
import time
import xml.etree.ElementTree as ET
from xml.sax.saxutils import escape
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer


class Handler(BaseHTTPRequestHandler):
    data = "."

    def reply(self, status, body, content_type="application/json"):
        payload = body if isinstance(body, bytes) else json.dumps(body).encode()
        self.send_response(status)
        self.send_header("Content-Type", content_type)
        self.send_header("Content-Length", str(len(payload)))
        self.end_headers()
        self.wfile.write(payload)

    def body(self):
        return self.rfile.read(int(self.headers.get("Content-Length") or 0))

    def do_POST(self):
        if self.path.rstrip("/") == "/v2/observations":
            self.smart_observations()
        elif self.path.split("?")[0].rstrip("/") == "/argosDws/services/DixService":
            self.argos_dix_service()
        elif self.path.split("?")[0] == "/get.php":
            self.zennetiaweb_sync()
        elif self.path.rstrip("/") in ("/emaildownload.php", "/linc"):
            self.email_download()
        else:
            self.reply(404, {"error": "no such service"})

    def do_GET(self):
        path = os.path.normpath(os.path.join(self.data, self.path.split("?")[0].lstrip("/")))
        if not path.startswith(os.path.abspath(self.data)) or not os.path.isfile(path):
            self.reply(404, {"error": "not found"})
            return
        with open(path, "rb") as f:
            self.reply(200, f.read(), "application/octet-stream")

    def smart_observations(self):
        key = self.headers.get("apikey", "")
        try:
            observations = json.loads(self.body())
        except ValueError:
            self.reply(400, {"error": "the body is not JSON"})
            return
        if not key or not isinstance(observations, list):
            self.reply(401 if not key else 400, {"error": "an api key and a list of observations are needed"})
            return
        folder = os.path.join(self.data, "smart")
        os.makedirs(folder, exist_ok=True)
        name = re.sub(r"[^A-Za-z0-9_-]", "_", key)
        number = len([f for f in os.listdir(folder) if f.startswith(name + "-")]) + 1
        with open(os.path.join(folder, "%s-%d.json" % (name, number)), "w") as f:
            json.dump(observations, f, indent=1)
        self.reply(201, {"stored": len(observations)})

    def argos_dix_service(self):
        try:
            body = next(e for e in ET.fromstring(self.body()).iter() if local(e.tag) == "Body")
            request = list(body)[0]
        except (ET.ParseError, StopIteration, IndexError):
            self.soap_fault("soap:Client", "The request is not a SOAP envelope")
            return
        fields = {local(e.tag): (e.text or "").strip() for e in request.iter()}
        operation = local(request.tag)
        accounts = os.path.join(self.data, "argos", "accounts.json")
        with open(accounts) if os.path.isfile(accounts) else open(os.devnull) as f:
            account = json.loads(f.read() or "{}").get(fields.get("username", ""))
        if account is None or account.get("password") != fields.get("password"):
            self.soap_fault("soap:Server", "Authentication error")
            return
        programs = [str(p) for p in account.get("programs", [])]
        if operation == "platformListRequest":
            data = ET.Element("data", version="1.0")
            for number in programs:
                program = ET.SubElement(data, "program")
                ET.SubElement(program, "programNumber").text = number
                for platform in self.argos_program(number).iter("platform"):
                    listed = ET.SubElement(program, "platform")
                    ET.SubElement(listed, "platformId").text = platform.findtext("platformId")
            self.soap_return("platformListResponse", data)
        elif operation == "xmlRequest":
            now = datetime.datetime.utcnow()
            days = int(fields.get("nbDaysFromNow") or 20)
            start = argos_time(fields.get("startDate")) or now - datetime.timedelta(days=days)
            end = argos_time(fields.get("endDate")) or now
            data = ET.Element("data", version="1.0")
            for number in fields.get("programNumber", "").split(","):
                if number.strip() not in programs:
                    continue
                for program in self.argos_program(number.strip()).iter("program"):
                    for platform in program.findall("platform"):
                        for sat_pass in platform.findall("satellitePass"):
                            when = argos_time(sat_pass.findtext("bestMsgDate") or sat_pass.findtext("location/locationDate")
                                              or sat_pass.findtext("message/bestDate"))
                            if when is None or not start <= when <= end:
                                platform.remove(sat_pass)
                        if platform.find("satellitePass") is None:
                            program.remove(platform)
                    if program.find("platform") is not None:
                        data.append(program)
            if len(data) == 0:
                ET.SubElement(ET.SubElement(data, "errors"), "error", code="4").text = "no data"
            self.soap_return("xmlResponse", data)
        else:
            self.soap_fault("soap:Client", "Unknown operation " + operation)

    def argos_program(self, number):
        path = os.path.join(self.data, "argos", re.sub(r"[^0-9A-Za-z_-]", "_", number) + ".xml")
        return ET.parse(path).getroot() if os.path.isfile(path) else ET.Element("data")

    def soap_return(self, element, data):
        text = '<?xml version="1.0" encoding="UTF-8"?>' + ET.tostring(data, encoding="unicode")
        self.reply(200, soap_envelope('<ns2:%s xmlns:ns2="%s"><return>%s</return></ns2:%s>' % (
            element, ARGOS_TYPES, escape(text), element)), "text/xml; charset=utf-8")

    def soap_fault(self, code, text):
        self.reply(500, soap_envelope("<soap:Fault><faultcode>%s</faultcode><faultstring>%s</faultstring></soap:Fault>" % (
            code, escape(text))), "text/xml; charset=utf-8")


    def zennetiaweb_sync(self):
        try:
            request = {e.tag: (e.text or "") for e in ET.fromstring(self.body())}
            kind, reply = {8: ("globalstar", 0), 9: ("globalstar", 1), 10: ("globalstar", 2),
                           11: ("iridium", 0), 12: ("iridium", 1), 13: ("iridium", 2)}[int(request["RequestType"])]
        except (ET.ParseError, KeyError, ValueError):
            self.reply(400, b"<DownloadResponse><ResultCode>1</ResultCode></DownloadResponse>", "text/xml")
            return
        id_name = "Esn" if kind == "globalstar" else "Imei"
        name = request.get("Username", "")
        path = os.path.join(self.data, "zennetiaweb", name + ".json")
        account = None
        if re.fullmatch(r"[A-Za-z0-9_.@-]+", name) and os.path.isfile(path):
            with open(path) as f:
                account = json.load(f)
        if account is None:
            code = 2
        else:
            digest = hashlib.sha256(account.get("password", "").encode("ascii", "replace")).digest()
            code = 0 if base64.b64encode(digest).decode().rstrip("=") == request.get("Password") else 3
        if code:
            self.reply(200, ("<DownloadResponse><ResultCode>%d</ResultCode></DownloadResponse>" % code).encode(), "text/xml")
            return
        data = account.get(kind, {})
        transmitters = data.get("transmitters", [])
        messages = sorted(data.get("messages", []), key=lambda m: m[0])
        access = {}
        for t in transmitters:
            access[str(t[id_name])] = min(access.get(str(t[id_name]), t["AccessId"]), t["AccessId"])
        number = lambda key: int(request.get(key) or 0)
        offset, limit = number("LimitOffset"), number("LimitRows")
        if reply == 0:
            rows = [m for m in messages if m[0] > number("RowId") or access.get(str(m[1]), 0) > number("AccessId")]
            text = "".join("%d,%s,%d,%s\n" % tuple(m) for m in rows[offset:offset + limit])
            tpf_time = max([t["UpdateTime"] for t in transmitters] or ["2013-01-01 00:00:00"])
            body = ("<DownloadResponse><ResultCode>0</ResultCode><TpfTime>%s</TpfTime><RowId>%d</RowId><AccessId>%d</AccessId>"
                    "<Data>RowId,%s,UnixTime,Payload\n%s</Data></DownloadResponse>") % (
                tpf_time, max([m[0] for m in messages] or [0]), max(access.values() or [0]), id_name, text)
        elif reply == 1:
            listed = sorted(transmitters, key=lambda t: (str(t[id_name]), t["TPPProgrammingTime"]))
            body = "<DownloadResponse><ResultCode>0</ResultCode><Data>AccessId,%s,TransmitterId,UpdateTime,TPPProgrammingTime\n%s</Data></DownloadResponse>" % (
                id_name, "".join("%d,%s,%d,%s,%d\n" % (t["AccessId"], t[id_name], t["TransmitterId"], t["UpdateTime"], t["TPPProgrammingTime"]) for t in listed))
        else:
            since = request.get("TransmitterUpdateTime", "")
            records = sorted((t for t in transmitters if t["UpdateTime"] >= since or t["AccessId"] > number("AccessId")),
                             key=lambda t: (t["UpdateTime"], t["TransmitterId"]))
            body = "<DownloadResponse>%s</DownloadResponse>" % "".join(
                "<Transmitter>%s</Transmitter>" % "".join("<%s>%s</%s>" % (k, escape(str(v)), k) for k, v in t.items() if k != "AccessId")
                for t in records[offset:offset + limit])
        self.reply(200, body.encode(), "text/xml")


    # ---- E-mail download web accounts (EmailDownloader: Zennetia Web and LiNC) ----
    # An account file holds {"password": ..., "accessId": n, "updateTime": "yyyy-MM-dd HH:mm:ss",
    # "globalstar": [{"unit": "0-1234567", "time": unix, "payload": "hex"}], "iridium": [{"unit":
    # IMEI, ...}]} (Zennetia Web) or {"password": ..., "messages": [{"imei": ..., "time": unix,
    # "payload": "hex"}]} (LiNC). Zennetia Web rows are numbered from 1 in file order and sent
    # after the asked rowId; LiNC messages from "since" on, within the start and end days.
    EMAIL_DOWNLOAD_LIMIT = 500

    def email_download(self):
        linc = self.path.startswith("/linc")
        try:
            request = json.loads(self.body())
            name = re.sub(r"[^A-Za-z0-9_.@-]", "_", request["user"])
            with open(os.path.join(self.data, "linc" if linc else "zennetiaweb-email", name + ".json")) as f:
                account = json.load(f)
        except (ValueError, KeyError, OSError):
            self.reply(401, {"result": 1, "error": "unknown account"})
            return
        if account.get("password") != request.get("password"):
            self.reply(401, {"result": 1, "error": "wrong password"})
            return
        if linc:
            day = lambda text: calendar.timegm(time.strptime(text, "%Y-%m-%d"))
            start, end = day(request["start"]), day(request["end"]) + 86400
            rows = sorted((m for m in account.get("messages", [])
                           if start <= m["time"] < end and m["time"] >= request.get("since", 0)), key=lambda m: m["time"])
            self.reply(200, {"messages": rows[:self.EMAIL_DOWNLOAD_LIMIT], "more": len(rows) > self.EMAIL_DOWNLOAD_LIMIT})
            return
        rows = [dict(m, rowId=i + 1) for i, m in enumerate(account.get(request.get("type"), []))]
        rows = [r for r in rows if r["rowId"] > request.get("rowId", 0)]
        self.reply(200, {"result": 0, "rows": rows[:self.EMAIL_DOWNLOAD_LIMIT], "more": len(rows) > self.EMAIL_DOWNLOAD_LIMIT,
                         "accessId": account.get("accessId", 1), "updateTime": account.get("updateTime", "2000-01-01 00:00:00")})


ARGOS_TYPES = "http://service.dataxmldistribution.argos.cls.fr/types"


def local(tag):
    return tag.rsplit("}", 1)[-1]


def soap_envelope(body):
    return ('<?xml version="1.0" encoding="UTF-8"?><soap:Envelope xmlns:soap="http://schemas.xmlsoap.org/soap/envelope/">'
            "<soap:Body>%s</soap:Body></soap:Envelope>" % body).encode()


def argos_time(text):
    """A UTC time of the Argos XML ("2024-01-31T10:00:00", optionally with ".000" and "Z"), or None."""
    match = re.match(r"\s*(\d{4}-\d\d-\d\dT\d\d:\d\d:\d\d)", text or "")
    return datetime.datetime.strptime(match.group(1), "%Y-%m-%dT%H:%M:%S") if match else None
def main():
    parser = argparse.ArgumentParser()
    parser.add_argument("--port", type=int, default=8750)
    parser.add_argument("--data", default=os.path.join(os.path.dirname(os.path.abspath(__file__)), "data"))
    args = parser.parse_args()
    os.makedirs(args.data, exist_ok=True)
    Handler.data = os.path.abspath(args.data)
    ThreadingHTTPServer(("127.0.0.1", args.port), Handler).serve_forever()


if __name__ == "__main__":
    main()
