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
The program's service addresses are settings whose defaults are the real addresses; a try points
them here, e.g. AppSettings.SmartIntegrateApiUrl = http://127.0.0.1:<port>/v2/observations/.

Usage: server.py [--port N] [--data FOLDER]
"""
import argparse
import datetime
import json
import os
import re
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
