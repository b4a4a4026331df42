"""Stand-in for the insurance center, a server that can't be had here: answers on 127.0.0.1 from
center.json and what it was sent. Usage: python3 center.py [port]"""
import datetime
import json
import os
import sys
import uuid
from http.server import BaseHTTPRequestHandler, HTTPServer

RECORDS = json.load(open(os.path.join(os.path.dirname(os.path.abspath(__file__)), "center.json"), encoding="utf-8"))
kept = {}


def answer(infno, data):
    if infno == "9001":
        return {"sign_no": uuid.uuid4().hex}
    if infno in RECORDS:
        found = [r for r in RECORDS[infno] if all(r.get(k) == v for k, v in data.items())]
        if not found:
            raise ValueError("未查询到数据")
        return {"data": found}
    for key, value in data.items():
        if value in ("", None):
            raise ValueError(key + "不能为空")
    if infno == "2304":
        if not any(p["psn_no"] == data["psn_no"] for p in RECORDS["1101"]):
            raise ValueError("参保人员不存在")
        total = float(data["medfee_sumamt"])
        fund = round(0.7 * total, 2)
        data = dict(data, fund_pay_sumamt=fund, psn_cash_pay=round(total - fund, 2), setl_id=uuid.uuid4().hex,
                    setl_date=datetime.date.today().isoformat())
        kept.setdefault(infno, []).append(data)
        return {k: data[k] for k in ("setl_id", "fund_pay_sumamt", "psn_cash_pay")}
    if infno == "3201":
        setl = [s for s in kept.get("2304", []) if data["stmt_begndate"] <= s["setl_date"] <= data["stmt_enddate"]]
        sums = {k: round(sum(float(s[k]) for s in setl), 2) for k in ("medfee_sumamt", "fund_pay_sumamt")}
        sums["fixmedins_setl_cnt"] = len(setl)
        agree = all(round(float(data[k]), 2) == v for k, v in sums.items())
        return dict(sums, stmt_rslt="0" if agree else "1")
    kept.setdefault(infno, []).append(data)
    return {"count": len(kept[infno])}


class Handler(BaseHTTPRequestHandler):
    def do_POST(self):
        request = json.loads(self.rfile.read(int(self.headers["Content-Length"])))
        try:
            reply = {"infcode": 0, "err_msg": "", "output": answer(request["infno"], request["input"] or {})}
        except (ValueError, KeyError) as error:
            reply = {"infcode": -1, "err_msg": str(error), "output": None}
        print(request["infno"], reply["infcode"], flush=True)
        body = json.dumps(reply, ensure_ascii=False).encode()
        self.send_response(200)
        self.end_headers()
        self.wfile.write(body)

    def log_message(self, *args):
        pass


server = HTTPServer(("127.0.0.1", int(sys.argv[1]) if len(sys.argv) > 1 else 8090), Handler)
print("center on port", server.server_port, flush=True)
server.serve_forever()
