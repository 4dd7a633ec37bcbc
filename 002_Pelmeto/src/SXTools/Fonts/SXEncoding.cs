/*
 * Converts between .NET strings and the one-byte SX character code. Both directions copy values 0
 * to 127 unchanged and send any higher value through a switch table: UnicodeToSX when encoding and
 * SXToUnicode when decoding. Both tables list their entries in the same groups. Output always has
 * exactly one element per input element, so lengths and positions match. Anything a table doesn't
 * list becomes '?' (byte 63) in either direction. 'ß' and 'β' both encode to 0xe1, and 0xe1
 * decodes to 'ß'.
 */
using System;

namespace Pelmeto.SXTools.Fonts
{
    public static class SXEncoding
    {
        /// <summary>
        /// Encodes one char at a time: chars 0 to 127 keep their ASCII value, and every other char
        /// is looked up in UnicodeToSX. For example, {'A', 'é', 'Ж'} gives {0x41, 0x82, 0xc6}. A
        /// null array throws on chars.Length, and an empty array gives an empty result. A character
        /// outside the basic plane arrives as two surrogate chars, neither of which is listed, so
        /// it becomes two '?' bytes.
        /// </summary>
        public static byte[] GetBytes(char[] chars)
        {
            // One byte per char, so index i of the result always matches index i of the input.
            byte[] bytes = new byte[chars.Length];
            for (int charCount = 0; charCount < chars.Length; ++charCount)
            {
                // The test keeps Convert.ToByte in its range; it throws for any char above 255, so
                // every higher char has to go through the table instead.
                if (chars[charCount] <= 127)
                {
                    bytes[charCount] = Convert.ToByte(chars[charCount]);
                }
                else
                {
                    // Never fails: an unknown char comes back as 63, not as an exception.
                    bytes[charCount] = UnicodeToSX(chars[charCount]);
                }
            }
            return bytes;
        }

        /// <summary>
        /// Decodes one byte at a time by the same rule: bytes 0 to 127 become the char with that
        /// value, and higher bytes go through SXToUnicode. For example, {0x48, 0x9a, 0xf8} gives
        /// "HÜ°". A null array throws on bytes.Length, and an empty array gives an empty string.
        /// </summary>
        public static string GetString(byte[] bytes)
        {
            char[] sxChars = new char[bytes.Length];
            for (int charCount = 0; charCount < bytes.Length; ++charCount)
            {
                // High bytes are not converted directly, because the table, not Latin-1, decides
                // their meaning; for example, 0x80 becomes '€' rather than the control char
                // U+0080.
                if (bytes[charCount] <= 127)
                {
                    sxChars[charCount] = Convert.ToChar(bytes[charCount]);
                }
                else
                {
                    sxChars[charCount] = SXToUnicode(bytes[charCount]);
                }
            }

            return new string(sxChars);
        }

        /// <summary>
        /// Maps one non-ASCII char to its byte by exact match. Case matters, so 'é' gives 0x82 and
        /// 'É' gives 0x90. Unlisted chars, such as lowercase 'ж', fall to the default and give 63.
        /// </summary>
        private static byte UnicodeToSX(char character)
        {
            switch (character)
            {
                // Accented Latin letters and a few signs, spread over 0x81 to 0xbf; the gaps in
                // that range are either filled by later groups or left unmapped.
                case 'ü':
                    return 0x81;
                case 'é':
                    return 0x82;
                case 'â':
                    return 0x83;
                case 'ä':
                    return 0x84;
                case 'à':
                    return 0x85;
                case 'å':
                    return 0x86;
                case 'ç':
                    return 0x87;
                case 'ê':
                    return 0x88;
                case 'ë':
                    return 0x89;
                case 'è':
                    return 0x8a;
                case 'ï':
                    return 0x8b;
                case 'î':
                    return 0x8c;
                case 'ì':
                    return 0x8d;
                case 'Ä':
                    return 0x8e;
                case 'Å':
                    return 0x8f;
                case 'É':
                    return 0x90;
                case 'æ':
                    return 0x91;
                case 'Æ':
                    return 0x92;
                case 'ô':
                    return 0x93;
                case 'ö':
                    return 0x94;
                case 'ò':
                    return 0x95;
                case 'û':
                    return 0x96;
                case 'ù':
                    return 0x97;
                case 'ÿ':
                    return 0x98;
                case 'Ö':
                    return 0x99;
                case 'Ü':
                    return 0x9a;
                case 'ø':
                    return 0x9b;
                case '£':
                    return 0x9c;
                case 'Ø':
                    return 0x9d;
                case 'á':
                    return 0xa0;
                case 'í':
                    return 0xa1;
                case 'ó':
                    return 0xa2;
                case 'ú':
                    return 0xa3;
                case 'ñ':
                    return 0xa4;
                case 'Ñ':
                    return 0xa5;
                case 'ª':
                    return 0xa6;
                case 'º':
                    return 0xa7;
                case '¬':
                    return 0xaa;
                case '½':
                    return 0xab;
                case '¼':
                    return 0xac;
                case '«':
                    return 0xae;
                case '»':
                    return 0xaf;
                case '¢':
                    return 0xbd;
                case '¥':
                    return 0xbe;
                case 'Ë':
                    return 0xbf;

                // 'ß' shares 0xe1 with 'β' in the Greek group below. SXToUnicode returns 'ß' for
                // 0xe1, so a 'β' that is encoded and read back comes out as 'ß'.
                case 'ß':
                    return 0xe1;
                case '±':
                    return 0xf1;
                case '÷':
                    return 0xf6;
                case '°':
                    return 0xf8;
                case '∙':
                    return 0xf9;
                case '²':
                    return 0xfd;
                // U+00AD, the soft hyphen, is written as an escape because it is invisible in
                // source; it maps to 0xfe.
                case '\u00AD':
                    return 0xfe;

                // Signs and maths symbols from later Unicode blocks, with '€' taking 0x80, the
                // first byte above ASCII.
                case '€':
                    return 0x80;
                case '₧':
                    return 0xBB;
                case 'ƒ':
                    return 0x9f;
                case '⌐':
                    return 0xa9;
                case '⌀':
                    return 0xed;
                case '≡':
                    return 0xF0;
                case '∞':
                    return 0xEC;
                case '≥':
                    return 0xF2;
                case '≤':
                    return 0xF3;
                case '≈':
                    return 0xF7;
                case '√':
                    return 0xfb;
                case 'і':
                    return 0xad;

                // The 32 uppercase Cyrillic letters from 'А' to 'Я' fill 0xc0 to 0xdf in
                // alphabetical order, one byte apart; 'Ё' and the lowercase letters are not
                // listed.
                case 'А':
                    return 0xc0;
                case 'Б':
                    return 0xc1;
                case 'В':
                    return 0xc2;
                case 'Г':
                    return 0xc3;
                case 'Д':
                    return 0xc4;
                case 'Е':
                    return 0xc5;
                case 'Ж':
                    return 0xc6;
                case 'З':
                    return 0xc7;
                case 'И':
                    return 0xc8;
                case 'Й':
                    return 0xc9;
                case 'К':
                    return 0xca;
                case 'Л':
                    return 0xcb;
                case 'М':
                    return 0xcc;
                case 'Н':
                    return 0xcd;
                case 'О':
                    return 0xce;
                case 'П':
                    return 0xcf;
                case 'Р':
                    return 0xd0;
                case 'С':
                    return 0xd1;
                case 'Т':
                    return 0xd2;
                case 'У':
                    return 0xd3;
                case 'Ф':
                    return 0xd4;
                case 'Х':
                    return 0xd5;
                case 'Ц':
                    return 0xd6;
                case 'Ч':
                    return 0xd7;
                case 'Ш':
                    return 0xd8;
                case 'Щ':
                    return 0xd9;
                case 'Ъ':
                    return 0xda;
                case 'Ы':
                    return 0xdb;
                case 'Ь':
                    return 0xdc;
                case 'Э':
                    return 0xdd;
                case 'Ю':
                    return 0xde;
                case 'Я':
                    return 0xdf;

                // Greek letters, mostly at 0xe0 to 0xef, between the Cyrillic block and the maths
                // signs at 0xf0 and above.
                case 'Ξ':
                    return 0xbc;
                case 'α':
                    return 0xe0;
                case 'β':
                    return 0xe1;
                case 'Γ':
                    return 0xe2;
                case 'π':
                    return 0xe3;
                case 'Σ':
                    return 0xe4;
                case 'σ':
                    return 0xe5;
                case 'μ':
                    return 0xe6;
                case 'τ':
                    return 0xe7;
                case 'Φ':
                    return 0xe8;
                case 'θ':
                    return 0xe9;
                case 'Ω':
                    return 0xea;
                case 'δ':
                    return 0xeb;
                case 'ε':
                    return 0xee;
                case 'η':
                    return 0xef;
                case '·':
                    return 0xfa;
                case 'ρ':
                    return 0xff;
                case 'ⁿ':
                    return 0xfc;

                // Left-aligned partial blocks take consecutive bytes 0xb3 to 0xba, and the block
                // grows by one eighth of full width per byte: 0xb3 is one eighth and 0xba is the
                // full block.
                case '▏':
                    return 0xb3;
                case '▎':
                    return 0xb4;
                case '▍':
                    return 0xb5;
                case '▌':
                    return 0xb6;
                case '▋':
                    return 0xb7;
                case '▊':
                    return 0xb8;
                case '▉':
                    return 0xb9;
                case '█':
                    return 0xba;

                // Lower partial blocks and two shades. Unlike the widths above, these bytes are
                // not consecutive (0xf4, 0xf5, 0xa8, 0xb2), and '▓' is not listed.
                case '▇':
                    return 0xf4;
                case '▆':
                    return 0xf5;
                case '▅':
                    return 0xa8;
                case '▄':
                    return 0xb2;
                case '░':
                    return 0xb0;
                case '▒':
                    return 0xb1;
                default:
                    {
                        // 63 is the ASCII code of '?', and GetString reads it back as '?', so an
                        // unmapped character is replaced rather than reported.
                        return (byte)63;
                    }
            }
        }

        /// <summary>
        /// Inverse table for bytes 128 to 255; GetString never passes a lower byte. Its groups
        /// follow UnicodeToSX, so an entry added to one table needs its partner in the other, or a
        /// round trip turns that character into '?'.
        /// </summary>
        private static char SXToUnicode(byte sxChar)            
        {
            switch (sxChar)
            {
                case 0x81:
                    return 'ü';
                case 0x82:
                    return 'é';
                case 0x83:
                    return 'â';
                case 0x84:
                    return 'ä';
                case 0x85:
                    return 'à';
                case 0x86:
                    return 'å';
                case 0x87:
                    return 'ç';
                case 0x88:
                    return 'ê';
                case 0x89:
                    return 'ë';
                case 0x8a:
                    return 'è';
                case 0x8b:
                    return 'ï';
                case 0x8c:
                    return 'î';
                case 0x8d:
                    return 'ì';
                case 0x8e:
                    return 'Ä';
                case 0x8f:
                    return 'Å';
                case 0x90:
                    return 'É';
                case 0x91:
                    return 'æ';
                case 0x92:
                    return 'Æ';
                case 0x93:
                    return 'ô';
                case 0x94:
                    return 'ö';
                case 0x95:
                    return 'ò';
                case 0x96:
                    return 'û';
                case 0x97:
                    return 'ù';
                case 0x98:
                    return 'ÿ';
                case 0x99:
                    return 'Ö';
                case 0x9a:
                    return 'Ü';
                case 0x9b:
                    return 'ø';
                case 0x9c:
                    return '£';
                case 0x9d:
                    return 'Ø';
                case 0xa0:
                    return 'á';
                case 0xa1:
                    return 'í';
                case 0xa2:
                    return 'ó';
                case 0xa3:
                    return 'ú';
                case 0xa4:
                    return 'ñ';
                case 0xa5:
                    return 'Ñ';
                case 0xa6:
                    return 'ª';
                case 0xa7:
                    return 'º';
                case 0xaa:
                    return '¬';
                case 0xab:
                    return '½';
                case 0xac:
                    return '¼';
                case 0xae:
                    return '«';
                case 0xaf:
                    return '»';
                case 0xbd:
                    return '¢';
                case 0xbe:
                    return '¥';
                case 0xbf:
                    return 'Ë';

                // 0xe1 decodes only to 'ß'; the Greek group below has no case for it.
                case 0xe1:
                    return 'ß';
                case 0xf1:
                    return '±';
                case 0xf6:
                    return '÷';
                case 0xf8:
                    return '°';
                case 0xf9:
                    return '·';
                case 0xfd:
                    return '²';
                case 0xfe:
                    return '\u00AD';

                // 0x80, the first byte above ASCII, decodes to '€'.
                case 0x80:
                    return '€';
                case 0xBB:
                    return '₧';
                case 0x9f:
                    return 'ƒ';
                case 0xa9:
                    return '⌐';
                case 0xed:
                    return '⌀';
                case 0xF0:
                    return '≡';
                case 0xEC:
                    return '∞';
                case 0xF2:
                    return '≥';
                case 0xF3:
                    return '≤';
                case 0xF7:
                    return '≈';
                case 0xfb:
                    return '√';
                case 0xad:
                    return 'і';

                // Cyrillic block: byte 0xc0 + n gives the letter n places after 'А'; for example,
                // 0xc6 is 'Ж' (n = 6).
                case 0xc0:
                    return 'А';
                case 0xc1:
                    return 'Б';
                case 0xc2:
                    return 'В';
                case 0xc3:
                    return 'Г';
                case 0xc4:
                    return 'Д';
                case 0xc5:
                    return 'Е';
                case 0xc6:
                    return 'Ж';
                case 0xc7:
                    return 'З';
                case 0xc8:
                    return 'И';
                case 0xc9:
                    return 'Й';
                case 0xca:
                    return 'К';
                case 0xcb:
                    return 'Л';
                case 0xcc:
                    return 'М';
                case 0xcd:
                    return 'Н';
                case 0xce:
                    return 'О';
                case 0xcf:
                    return 'П';
                case 0xd0:
                    return 'Р';
                case 0xd1:
                    return 'С';
                case 0xd2:
                    return 'Т';
                case 0xd3:
                    return 'У';
                case 0xd4:
                    return 'Ф';
                case 0xd5:
                    return 'Х';
                case 0xd6:
                    return 'Ц';
                case 0xd7:
                    return 'Ч';
                case 0xd8:
                    return 'Ш';
                case 0xd9:
                    return 'Щ';
                case 0xda:
                    return 'Ъ';
                case 0xdb:
                    return 'Ы';
                case 0xdc:
                    return 'Ь';
                case 0xdd:
                    return 'Э';
                case 0xde:
                    return 'Ю';
                case 0xdf:
                    return 'Я';

                // Greek group, without 0xe1, which is already taken by 'ß' above.
                case 0xbc:
                    return 'Ξ';
                case 0xe0:
                    return 'α';
                case 0xe2:
                    return 'Γ';
                case 0xe3:
                    return 'π';
                case 0xe4:
                    return 'Σ';
                case 0xe5:
                    return 'σ';
                case 0xe6:
                    return 'μ';
                case 0xe7:
                    return 'τ';
                case 0xe8:
                    return 'Φ';
                case 0xe9:
                    return 'θ';
                case 0xea:
                    return 'Ω';
                case 0xeb:
                    return 'δ';
                case 0xee:
                    return 'ε';
                case 0xef:
                    return 'η';
                case 0xfa:
                    return '·';
                case 0xff:
                    return 'ρ';
                case 0xfc:
                    return 'ⁿ';

                // 0xb3 to 0xba give left blocks one to eight eighths wide; for example, 0xb6 is
                // '▌', four eighths, or half width.
                case 0xb3:
                    return '▏';
                case 0xb4:
                    return '▎';
                case 0xb5:
                    return '▍';
                case 0xb6:
                    return '▌';
                case 0xb7:
                    return '▋';
                case 0xb8:
                    return '▊';
                case 0xb9:
                    return '▉';
                case 0xba:
                    return '█';

                // The lower blocks are not in byte order: 0xf4 is seven eighths high and 0xb2 is
                // half height.
                case 0xf4:
                    return '▇';
                case 0xf5:
                    return '▆';
                case 0xa8:
                    return '▅';
                case 0xb2:
                    return '▄';
                case 0xb0:
                    return '░';
                case 0xb1:
                    return '▒';
                default:
                    {
                        // Unlisted high bytes, such as 0x9e, decode to '?'. GetBytes would encode
                        // that '?' as 63, so the original byte is lost on a round trip.
                        return '?';
                    }
            }
        }
    }    
}
