#!/usr/bin/env python3
"""Makes the built-in Acala*.sxf fonts and the two default user fonts (the layout SXCharacterSet.Load reads) from the public-domain
misc-fixed fonts of Debian's xfonts-base ("Public domain font.  Share and enjoy.").
Usage: apt-get download xfonts-base pcf2bdf; unpack both (dpkg-deb -x); pcf2bdf each of
5x7, 7x14, 9x15, 6x13, 8x13 .pcf.gz (gunzipped) to BDFDIR/NAME.bdf; python3 make_sxf.py BDFDIR"""
import re, struct, sys, os

HERE = os.path.dirname(os.path.abspath(__file__))
# file: (source font, rows of the cell, rows above the source's ascent, proportional)
FONTS = {"Acala7": ("5x7", 7, 0, False), "Acala14C": ("7x14", 14, 0, False),
         "Acala16": ("9x15", 16, 1, False), "Acala16C": ("6x13", 16, 2, False),
         # default user fonts of a new display: half height (<= 8 rows) and full height
         "Acala7P": ("5x7", 7, 0, True), "Acala14": ("8x13", 14, 1, False)}

def sign_code_page():
    # byte -> char of the sign's code page, read from SXEncoding.SXToUnicode
    src = open(os.path.join(HERE, "../../002_Pelmeto/src/SXTools/Fonts/SXEncoding.cs"), encoding="utf-8").read()
    body = src[src.index("SXToUnicode(byte"):]
    cp = {b: chr(b) for b in range(0x20, 0x7f)}
    for code, ch in re.findall(r"case (0x[0-9a-fA-F]+):\s*return '(\\u[0-9A-Fa-f]{4}|.)';", body):
        cp[int(code, 16)] = chr(int(ch[2:], 16)) if ch.startswith("\\u") else ch
    return cp

def read_bdf(path):
    glyphs, asc, lines = {}, 0, open(path, encoding="latin-1").read().split("\n")
    for i, l in enumerate(lines):
        if l.startswith("FONT_ASCENT"): asc = int(l.split()[1])
        if l.startswith("ENCODING"): enc = int(l.split()[1])
        if l.startswith("BBX"): w, h, xo, yo = map(int, l.split()[1:])
        if l == "BITMAP":
            rows = [int(r, 16) for r in lines[i + 1:i + 1 + h]]
            nbits = ((w + 7) // 8) * 8
            glyphs[enc] = [(asc - yo - h + y, xo + x) for y, r in enumerate(rows) for x in range(w) if r >> (nbits - 1 - x) & 1]
    return glyphs

def write_sxf(name, src, rows, top, prop, bdfdir, cp):
    glyphs = read_bdf(os.path.join(bdfdir, src + ".bdf"))
    cols = int(src.split("x")[0])
    lb = 0 if rows <= 8 else (1 if cols <= 12 else 2)           # SXCharacterSet.SetAcalaLikeBorder
    out = struct.pack("<7iI", 256, cols, rows, lb, lb, 0, 255, 2 if prop else 1)  # header, spacing
    widths = []
    for code in range(256):
        cell = [[0] * cols for _ in range(rows)]
        pix = glyphs.get(ord(cp[code]), []) if code in cp else []
        left = min([x for _, x in pix], default=0) if prop else 0  # proportional: glyph at column 0
        for y, x in pix:
            if 0 <= y + top < rows and 0 <= x - left < cols: cell[y + top][x - left] = 1
        out += b"".join(struct.pack("<i", p) for r in cell for p in r)
        widths.append(max([x for r in cell for x in range(cols) if r[x]], default=-1) + 1 if prop else cols)
    out += struct.pack("<256i", *widths) + struct.pack("<5i", 1, 2, 4, 6, -1)  # widths, prop space/blank, code page
    open(os.path.join(HERE, name + ".sxf"), "wb").write(out)

cp = sign_code_page()
for name, (src, rows, top, prop) in FONTS.items():
    write_sxf(name, src, rows, top, prop, sys.argv[1], cp)
