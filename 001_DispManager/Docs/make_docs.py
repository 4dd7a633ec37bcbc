#!/usr/bin/env python3
"""Makes help-en.pdf, helpxc.pdf (Helvetica, a base-14 font, not embedded) and Licenses.xps (the font
Bitstream Vera Sans embedded whole, obfuscated as XPS asks) from the plain texts beside them, one A4
page each. Text: line 1 the title, "# " a heading, "- " a list item, any other line a paragraph.
Usage: apt-get install ttf-bitstream-vera; python3 make_docs.py"""
import os, struct, textwrap, zipfile
from xml.sax.saxutils import escape

HERE = os.path.dirname(os.path.abspath(__file__))
VERA = "/usr/share/fonts/truetype/ttf-bitstream-vera/Vera.ttf"

def layout(name, width):
    """(kind, text) lines: kind is title, head or body; body lines wrapped to width(text) <= 1."""
    src = open(os.path.join(HERE, name), encoding="utf-8").read().splitlines()
    out = [("title", src[0])]
    for l in src[1:]:
        kind, first, rest = ("head", "", "") if l.startswith("# ") else ("body", "- ", "   ") if l.startswith("- ") else ("body", "", "")
        words, line = l[2:].split() if l[:2] in ("# ", "- ") else l.split(), first
        for w in words:
            if line.strip() and width(kind, line + " " + w) > 1:
                out.append((kind, line)); line = rest
            line += ("" if not line.strip() else " ") + w
        out.append((kind, line))
    return out

def make_pdf(name):
    size = {"title": (16, "F2", 24), "head": (11, "F2", 18), "body": (9, "F1", 11.5)}
    # mean Helvetica advance of 0.5 em; 495 pt between the margins
    lines = layout(name, lambda k, t: len(t) * 0.5 * size[k][0] / 495)
    ops, y = [], 842 - 50
    for kind, text in lines:
        pt, font, lead = size[kind]
        y -= lead if kind != "head" else lead - 4
        s = "".join("\\%03o" % b if b > 126 or chr(b) in "()\\" else chr(b) for b in text.encode("cp1252"))
        ops.append("BT /%s %g Tf 50 %g Td (%s) Tj ET" % (font, pt, y, s))
    assert y > 40, name + " is longer than a page"
    stream = "\n".join(ops)
    objs = ["<< /Type /Catalog /Pages 2 0 R >>", "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
            "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Contents 4 0 R "
            "/Resources << /Font << /F1 5 0 R /F2 6 0 R >> >> >>",
            "<< /Length %d >>\nstream\n%s\nendstream" % (len(stream), stream),
            "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>",
            "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica-Bold /Encoding /WinAnsiEncoding >>"]
    pdf, offs = "%PDF-1.4\n", []
    for i, o in enumerate(objs):
        offs.append(len(pdf)); pdf += "%d 0 obj\n%s\nendobj\n" % (i + 1, o)
    pdf += "xref\n0 %d\n0000000000 65535 f \n%s" % (len(objs) + 1, "".join("%010d 00000 n \n" % o for o in offs))
    pdf += "trailer\n<< /Size %d /Root 1 0 R >>\nstartxref\n%d\n%%%%EOF\n" % (len(objs) + 1, pdf.index("xref"))
    open(os.path.join(HERE, name[:-4] + ".pdf"), "w", encoding="latin-1", newline="\n").write(pdf)

def vera_advances(font):
    """char -> advance in em, from the font's cmap (format 4) and hmtx tables."""
    tables = {font[12 + 16 * i:16 + 16 * i].decode(): struct.unpack(">II", font[20 + 16 * i:28 + 16 * i])
              for i in range(struct.unpack(">H", font[4:6])[0])}
    upem = struct.unpack(">H", font[tables["head"][0] + 18:tables["head"][0] + 20])[0]
    nmetrics = struct.unpack(">H", font[tables["hhea"][0] + 34:tables["hhea"][0] + 36])[0]
    cmap = tables["cmap"][0]
    sub = next(cmap + struct.unpack(">I", font[cmap + 8 + 8 * i:cmap + 12 + 8 * i])[0]
               for i in range(struct.unpack(">H", font[cmap + 2:cmap + 4])[0])
               if struct.unpack(">HH", font[cmap + 4 + 8 * i:cmap + 8 + 8 * i]) == (3, 1))
    n = struct.unpack(">H", font[sub + 6:sub + 8])[0] // 2
    arr = lambda k: struct.unpack(">%dH" % n, font[sub + 14 + k * 2 * n + (2 if k else 0):][:2 * n])
    ends, starts, deltas, ranges = arr(0), arr(1), arr(2), arr(3)
    adv = {}
    for c in range(32, 256):
        for i in range(n):
            if starts[i] <= c <= ends[i]:
                at = sub + 16 + 6 * n + 2 * i + ranges[i] + 2 * (c - starts[i])
                g = (c + deltas[i]) & 0xFFFF if ranges[i] == 0 else struct.unpack(">H", font[at:at + 2])[0]
                g = min(g, nmetrics - 1)
                adv[chr(c)] = struct.unpack(">H", font[tables["hmtx"][0] + 4 * g:][:2])[0] / upem
                break
    return adv

def make_xps(name):
    font = open(VERA, "rb").read()
    adv = vera_advances(font)
    size = {"title": (21, 32), "head": (15, 24), "body": (11.5, 15)}
    # 64 px margins on an A4 page of 793.76 x 1122.56 px (1/96 in)
    lines = layout(name, lambda k, t: sum(adv.get(c, 0.6) for c in t) * size[k][0] / 665)
    guid = "6F1A2B3C-4D5E-4F60-8172-93A4B5C6D7E8"
    key = bytes.fromhex(guid.replace("-", ""))[::-1]
    odttf = bytes(b ^ key[i % 16] for i, b in enumerate(font[:32])) + font[32:]
    glyphs, y = [], 64
    for kind, text in lines:
        em, lead = size[kind]
        y += lead if kind != "head" else lead - 4
        s = ("{}" if text.startswith("{") else "") + text
        glyphs.append('<Glyphs Fill="#FF000000" FontUri="/Resources/%s.odttf" FontRenderingEmSize="%g" '
                      'OriginX="64" OriginY="%g" UnicodeString="%s" />' % (guid, em, y, escape(s, {'"': "&quot;"})))
    assert y < 1122.56 - 40, name + " is longer than a page"
    ns = 'xmlns="http://schemas.microsoft.com/xps/2005/06"'
    rels = ('<Relationships xmlns="http://schemas.openxmlformats.org/package/2006/relationships">'
            '<Relationship Type="http://schemas.microsoft.com/xps/2005/06/%s" Target="%s" Id="R0" /></Relationships>')
    parts = [
        ("[Content_Types].xml", '<Types xmlns="http://schemas.openxmlformats.org/package/2006/content-types">'
         '<Default Extension="rels" ContentType="application/vnd.openxmlformats-package.relationships+xml" />'
         '<Default Extension="fdseq" ContentType="application/vnd.ms-package.xps-fixeddocumentsequence+xml" />'
         '<Default Extension="fdoc" ContentType="application/vnd.ms-package.xps-fixeddocument+xml" />'
         '<Default Extension="fpage" ContentType="application/vnd.ms-package.xps-fixedpage+xml" />'
         '<Default Extension="odttf" ContentType="application/vnd.ms-package.obfuscated-opentype" /></Types>'),
        ("_rels/.rels", rels % ("fixedrepresentation", "/FixedDocumentSequence.fdseq")),
        ("FixedDocumentSequence.fdseq", '<FixedDocumentSequence %s>'
         '<DocumentReference Source="/Documents/1/FixedDocument.fdoc" /></FixedDocumentSequence>' % ns),
        ("Documents/1/FixedDocument.fdoc", '<FixedDocument %s><PageContent Source="/Documents/1/Pages/1.fpage" />'
         '</FixedDocument>' % ns),
        ("Documents/1/Pages/1.fpage", '<FixedPage Width="793.76" Height="1122.56" %s xml:lang="en-GB">\n%s\n'
         '</FixedPage>' % (ns, "\n".join(glyphs))),
        ("Documents/1/Pages/_rels/1.fpage.rels", rels % ("required-resource", "/Resources/%s.odttf" % guid)),
        ("Resources/%s.odttf" % guid, odttf)]
    with zipfile.ZipFile(os.path.join(HERE, name[:-4] + ".xps"), "w", zipfile.ZIP_DEFLATED) as z:
        for part, data in parts:
            info = zipfile.ZipInfo(part, (2024, 1, 1, 0, 0, 0))
            info.create_system = 0
            z.writestr(info, data, zipfile.ZIP_DEFLATED)

make_pdf("help-en.txt")
make_pdf("helpxc.txt")
make_xps("Licenses.txt")
