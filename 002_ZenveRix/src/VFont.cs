/*
 * Loads a vector shape font from a text file into a table of symbols, and turns a symbol into
 * scaled line segments. The constructor reads the file once. Each line beginning with '*' after
 * the first opens a symbol, whose definition lines are joined and split into tokens. A pen is then
 * driven through those codes: every pen-down move adds a pair of segment ends, and the pen's final
 * position is added last. Each symbol is stored under its code with that end X as its advance
 * width, and the largest Y over all symbols becomes the font height. GetSymbolLines scales stored
 * points by size over that height and offsets them.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using System;
using System.IO;
using garroNex_Insolation_Mini;

class VFont
{
    private const double M_PI = Math.PI;

    private string path;
    /// <summary>
    /// Largest Y of any point added while loading, over all symbols and never reset; GetSymbolLines
    /// divides by it to map the font onto a requested size. It starts at 0, so it is never below 0.
    /// </summary>
    private double heigth;
    /// <summary>
    /// Symbol code to its points and advance width, filled only by the constructor in file order.
    /// </summary>
    private Dictionary<int, VSymbol> pSymbs;

    public VFont(string path)
    {
        if (path != null)
        {
            if (this.path == null || Path.GetFullPath(this.path) != Path.GetFullPath(path))
            {
                this.path = path;
                pSymbs = new Dictionary<int, VSymbol>();

                double X, Y;
                UV pre_s, now_s, now_r, pre_r, curr_pos, new_pos, temp, arc_center, end1;
                double angle, angle_step, arange, r, arc_len, bulge, s;
                double min_x = 0.0, max_x = 0.0;
                int i, sindex, pmi;
                string line, str;
                List<UV> pp;
                List<string> sl;
                bool neg, dec;
                // coef is the running scale applied to every length read from a symbol; codes 3
                // and 4 divide and multiply it, and it is reset to 1 for each symbol.
                double scale, coef = 1.0;
                bool hexc_is_used = false;

                // Appends one point and widens the running extents: heigth keeps the largest Y
                // seen in the whole file, while min_x and max_x are reset per symbol. Callers add
                // points in pairs, start then end, so the list reads as segments.
                void add_point(List<UV> list, double x, double y)
                {
                    list.Add(new UV(x, y));
                    if (heigth < y) { heigth = y; }
                    if (x > max_x) { max_x = x; }
                    else if (x < min_x) { min_x = x; }
                }

                // The enumerator is driven by hand so the inner loop can pull a symbol's
                // continuation lines from the same stream; lines it consumes are not seen again by
                // the outer loop.
                using (var enumer = File.ReadLines(this.path).GetEnumerator())
                {
                    bool first = true;
                    while (enumer.MoveNext())
                    {
                        line = enumer.Current;
                        // Empty lines are skipped, and a non-empty line not starting with '*' is
                        // passed over unless the inner loop has already taken it as part of a
                        // symbol.
                        if (line.Length > 0)
                        {
                            char[] charsToTrim = { ',' };
                            // название символа
                            str = line.Split(charsToTrim)[0];

                            if (str.Length > 0 && str[0] == '*')
                            {
                                // The first '*' line heads the file rather than a symbol, so it is
                                // skipped; its following lines, not starting with '*', are passed
                                // over by the outer loop.
                                if (first)
                                {
                                    first = false;
                                    continue;
                                }
                                pp = new List<UV>();

                                // составляем полное описание объекта/символа
                                string line1 = "";
                                // Joins the definition lines into one comma-separated string.
                                // Trailing spaces are trimmed and a comma is put between lines
                                // unless one is already there. Joining stops after a line ending
                                // in ",0", at an empty line or at end of file. Example:
                                // "2,8,(1,2)," then "1,0" give "2,8,(1,2),1,0".
                                if (enumer.MoveNext()) { line1 = enumer.Current; }
                                line = "";
                                if (line1.Length > 0)
                                {
                                    do
                                    {
                                        char[] cToTrim = { ' ' };
                                        line = line.TrimEnd(cToTrim);
                                        if (line.Length > 0)
                                        {
                                            if (line[line.Length - 1] != ',') { line += ",";  }
                                        }
                                        line += line1;
                                        if (line1.EndsWith(",0"))
                                        {
                                            break;
                                        }
                                        line1 = enumer.MoveNext() ? enumer.Current : "";
                                    } while (line1.Length > 0);
                                }
                                // Codes 8, 9, 10 and 12 read their arguments from one following
                                // token, which they split again by comma, so each argument group
                                // has to come out of this split as a single token.
                                sl = Module1.SplitKeepingGroups(line, ',', '(', ')');

                                // рисуем символ
                                angle = 0.0;
                                // Pen state starts fresh for each symbol, at the origin with the
                                // pen down and scale 1; only heigth and the hex mode carry over
                                // between symbols.
                                X = 0.0;
                                Y = 0.0;
                                pre_s = new UV(0.0, 0.0);
                                dec = true;
                                coef = 1.0;
                                max_x = 0.0;
                                min_x = 0.0;
                                for (i = 0; i < sl.Count; i++)
                                {
                                    string shapeToken = sl[i];
                                    // A two-character token with a leading '0' is a code written in
                                    // hex, e.g. "08" is code 8 and "0C" code 12.
                                    if (shapeToken.Length == 2 && shapeToken[0] == '0' && Uri.IsHexDigit(shapeToken[1])) { shapeToken = Convert.ToInt32(shapeToken, 16).ToString(); }
                                    // Code 0 ends the symbol: the pen position is appended as a
                                    // lone last point, not a segment end, and GetSymbolLines and
                                    // code 7 both leave it out.
                                    if (shapeToken == "0") { pp.Add(new UV(X, Y)); break; }
                                    // Codes 1 and 2 put the pen down and lift it; with the pen up,
                                    // moves still update X and Y but add no points.
                                    if (shapeToken == "1") { dec = true; continue; }
                                    if (shapeToken == "2") { dec = false; continue; }
                                    // Codes 3 and 4 take the next token as a factor that divides
                                    // or multiplies coef, so for example 4,2 then 3,4 leaves
                                    // lengths at half size.
                                    if (shapeToken == "3") { i += 1; s = double.Parse(sl[i]); coef /= s; continue; }
                                    if (shapeToken == "4") { i += 1; s = double.Parse(sl[i]); coef *= s; continue; }
                                    // Code 5 saves the pen position in a single slot, so a second
                                    // save overwrites the first; code 6 moves the pen back to it
                                    // without drawing.
                                    if (shapeToken == "5") { pre_s = new UV(X, Y); continue; }
                                    if (shapeToken == "6") { X = pre_s.U; Y = pre_s.V; continue; }

                                    // Code 7 draws a previously loaded symbol at the pen; its last
                                    // point is left out. spp stays null when the code is unknown
                                    // (not defined earlier in the file), and nothing is drawn.
                                    if (shapeToken == "7")
                                    {
                                        i += 1;
                                        if (hexc_is_used) { sindex = int.Parse(sl[i], System.Globalization.NumberStyles.HexNumber); }
                                        else { sindex = int.Parse(sl[i]); }
                                        pmi = 0;
                                        List<UV> spp = null;
                                        if (pSymbs.ContainsKey(sindex)) { spp = pSymbs[sindex].pSymb; }
                                        if (dec && spp != null)
                                        {
                                            if (spp.Count > 1)
                                            {
                                                // Copies the subshape's points, scaled by coef and
                                                // shifted to the pen, except its final pen-end
                                                // point; the pen itself does not move, so the
                                                // subshape's width is not added.
                                                for (pmi = 0; pmi < spp.Count - 1; pmi++)
                                                {
                                                    temp = new UV(X, Y);
                                                    new_pos = spp[pmi] * coef + temp;
                                                    add_point(pp, new_pos.U, new_pos.V);
                                                }
                                            }
                                        }
                                        continue;
                                    }
                                    // Code 8 is one relative move: the next token gives dx and dy,
                                    // both scaled by coef, and with the pen down the start and end
                                    // are added as one segment. With fewer than two values the
                                    // token is still consumed and nothing moves.
                                    if (shapeToken == "8")
                                    {
                                        i += 1;
                                        List<string> moveArgs = Module1.SplitKeepingGroups(sl[i], ',', '"', '"');
                                        if (moveArgs.Count >= 2)
                                        {
                                            if (dec)
                                            {
                                                add_point(pp, X, Y);
                                            }
                                            X = (double.Parse(moveArgs[0]) * coef + X);
                                            Y = (double.Parse(moveArgs[1]) * coef + Y);
                                            if (dec)
                                            {
                                                add_point(pp, X, Y);
                                            }
                                        }
                                        continue;
                                    }
                                    if (shapeToken == "9")
                                    {
                                        // Code 9 repeats the code-8 move for each following token
                                        // until one is empty or made only of digits, such as the
                                        // closing 0, which the outer loop then reads as a code.
                                        int j = i + 1;
                                        if (j < sl.Count)
                                            for (; j < sl.Count && sl[j].Trim("1234567890".ToCharArray()).Length != 0; j++)
                                            {
                                                i += 1;
                                                List<string> moveArgs = Module1.SplitKeepingGroups(sl[i], ',', '"', '"');
                                                if (moveArgs.Count >= 2)
                                                {
                                                    if (dec)
                                                    {
                                                        add_point(pp, X, Y);
                                                    }
                                                    X = (double.Parse(moveArgs[0]) * coef + X);
                                                    Y = (double.Parse(moveArgs[1]) * coef + Y);
                                                    if (dec)
                                                    {
                                                        add_point(pp, X, Y);
                                                    }
                                                }
                                            }
                                        continue;
                                    }
                                    if (shapeToken == "10")
                                    {
                                        i += 1;
                                        List<string> arcArgs = Module1.SplitKeepingGroups(sl[i], ',', '"', '"');
                                        if (arcArgs.Count >= 2)
                                        {
                                            // Code 10 is an octant arc: radius, then a digit pair
                                            // for start octant and octant span, with a leading '-'
                                            // for clockwise. A missing span digit is padded with 0,
                                            // a 0 start octant means 8 (360 degrees) and a 0 span
                                            // means 8 octants (the full circle).
                                            r = double.Parse(arcArgs[0]) * coef;
                                            string octants = arcArgs[1];
                                            neg = octants[0] == '-';
                                            if (neg)
                                            { if (octants.Length < 4) { octants += "0"; } }
                                            else
                                            { if (octants.Length < 3) { octants += "0"; } }
                                            string octantDigit;
                                            if (neg) { octantDigit = "" + octants[2]; }
                                            else { octantDigit = "" + octants[1]; }
                                            if (octantDigit == "0") { octantDigit = "8"; }
                                            if (octantDigit == "0") { angle_step = 8; } else { angle_step = double.Parse(octantDigit); }

                                            // Start octant times 45 degrees gives the start angle.
                                            // The pen sits on the circle there, so stepping back
                                            // by the radius along that angle puts X and Y on the
                                            // centre, where they stay while the arc is drawn.
                                            // Example: radius 2 and start octant 2 (90 degrees)
                                            // from pen (0,0) give centre (0,-2).
                                            arange = angle_step * 45.0;
                                            angle = arange * M_PI / 180.0;
                                            X -= (Math.Cos(angle) * r);
                                            Y -= (Math.Sin(angle) * r);
                                            if (neg) { octantDigit = "" + octants[3]; }
                                            else { octantDigit = "" + octants[2]; }
                                            if (octantDigit == "0") { octantDigit = "8"; }
                                            // Example: "13" starts at 45 degrees and stops at 45 +
                                            // 3*45 = 180; points are stepped every 30 degrees while
                                            // a step stays short of the stop, then the last leg
                                            // goes to the exact stop angle.
                                            double angle_stop = double.Parse(octantDigit) * (neg ? -45 : 45) + arange;
                                            // Each pass adds the chord from the current angle to
                                            // the next 30-degree step as one segment pair; the
                                            // step that would reach or pass the stop angle is left
                                            // to the closing pair below. Tracing "13": chords
                                            // 45-75, 75-105, 105-135 and 135-165, then 165-180.
                                            while (neg ? arange - 30.0 > angle_stop : arange + 30.0 < angle_stop)
                                            {
                                                if (dec) { angle = arange * M_PI / 180.0; add_point(pp, Math.Cos(angle) * r + X, Math.Sin(angle) * r + Y); }
                                                arange += (neg ? -30.0 : 30.0);
                                                if (dec) { angle = arange * M_PI / 180.0; add_point(pp, Math.Cos(angle) * r + X, Math.Sin(angle) * r + Y); }
                                            }
                                            if (dec)
                                            {
                                                angle = arange * M_PI / 180.0; add_point(pp, Math.Cos(angle) * r + X, Math.Sin(angle) * r + Y);
                                                angle = angle_stop * M_PI / 180.0; add_point(pp, Math.Cos(angle) * r + X, Math.Sin(angle) * r + Y);
                                            }
                                            // The pen ends at the stop angle.
                                            angle = angle_stop * M_PI / 180.0;
                                            X = (Math.Cos(angle) * r + X);
                                            Y = (Math.Sin(angle) * r + Y);
                                        }
                                        continue;
                                    }
                                    // Code 11 consumes its argument token and draws nothing.
                                    if (shapeToken == "11") { i += 1; continue; }
                                    if (shapeToken == "12")
                                    {
                                        i += 1;
                                        List<string> bulgeArgs = Module1.SplitKeepingGroups(sl[i], ',', '"', '"');
                                        // Code 12 needs dx, dy and bulge; with fewer than three
                                        // values the token is consumed and nothing is drawn.
                                        if (bulgeArgs.Count > 2)
                                        {
                                            now_s = new UV(double.Parse(bulgeArgs[0]) * coef + X, double.Parse(bulgeArgs[1]) * coef + Y);
                                            now_r = new UV(now_s.U, now_s.V);
                                            bulge = double.Parse(bulgeArgs[2]);
                                            scale = Math.Sqrt(Math.Pow(Y - now_r.V, 2.0) + Math.Pow(X - now_s.U, 2.0));
                                            // The bulge is a signed height of the arc over its
                                            // chord in 127ths of half the chord, so arc_len is
                                            // that height and r follows from chord and height as
                                            // c*c/(8h) + h/2. Example: chord 10 and bulge 127 give
                                            // height 5 and radius 5, a half circle centred on the
                                            // chord midpoint.
                                            arc_len = Math.Abs(bulge) * scale / 254.0;
                                            r = (scale * scale) / (arc_len * 8.0) + (arc_len) * 0.5;
                                            // temp is the chord midpoint and new_pos the unit
                                            // vector from it back to the start; curr_pos must be
                                            // taken here, before X and Y are reused below as
                                            // scratch for the rotation and stop holding the pen.
                                            temp = (new UV((now_s.U + X) * 0.5, (now_s.V + Y) * 0.5));
                                            curr_pos = new UV(X, Y);
                                            new_pos = curr_pos - temp;
                                            new_pos = new_pos.Normalize();
                                            if (bulge > 0) { angle = +270.0; } else { angle = +90.0; }

                                            angle = angle * M_PI / 180.0;

                                            // X and Y hold sin and cos times U, so arc_center
                                            // becomes the standard rotation (U cos a - V sin a, U
                                            // sin a + V cos a) of the unit vector.
                                            X = Math.Sin(angle) * new_pos.U;
                                            Y = Math.Cos(angle) * new_pos.U;
                                            arc_center = new UV(Y - Math.Sin(angle) * new_pos.V, Math.Cos(angle) * new_pos.V + X);
                                            // The turned vector, a right angle one way or the
                                            // other by the bulge's sign, is scaled by |r -
                                            // height|, the centre's distance from the midpoint,
                                            // and the midpoint is added to give the centre.
                                            arc_center = (arc_center * Math.Abs(r - arc_len)) + temp;
                                            // s is the central angle 2*asin(c / 2r) in degrees.
                                            // The loop turns curr_pos about the centre in
                                            // 30-degree steps (330 degrees is -30) while the step
                                            // total stays within s, adding each chord; a closing
                                            // pair then joins the last point to the exact end. In
                                            // the half-circle example s is 180, giving six steps.
                                            s = Math.Asin(scale / (r * 2.0)) * 2.0 * 180.0 / M_PI;
                                            for (angle_step = 30.0; angle_step <= s; angle_step += 30.0)
                                            {
                                                if (dec) { add_point(pp, curr_pos.U, curr_pos.V); }
                                                end1 = curr_pos - arc_center;
                                                if (bulge > 0) { angle = 30.0; } else { angle = 330.0; }

                                                angle = angle * M_PI / 180.0;
                                                X = Math.Sin(angle) * end1.U;
                                                Y = Math.Cos(angle) * end1.U;

                                                curr_pos = new UV(Y - Math.Sin(angle) * end1.V, Math.Cos(angle) * end1.V + X);
                                                curr_pos = curr_pos + arc_center;
                                                if (dec) { add_point(pp, curr_pos.U, curr_pos.V); }
                                            }
                                            if (dec)
                                            {
                                                add_point(pp, curr_pos.U, curr_pos.V);
                                                add_point(pp, now_s.U, now_s.V);
                                            }
                                            // The pen is put back on the end point, since X and Y
                                            // were used as scratch above.
                                            X = now_s.U;
                                            Y = now_s.V;
                                        }

                                        continue;
                                    }
                                    // A token of '0' and hex digits is a vector; after the
                                    // two-character rewrite above, only longer ones reach here.
                                    // The middle digits give the length and the last digit one of
                                    // 16 directions in 22.5-degree steps, counter-clockwise from
                                    // +X. Example: "034" moves 3*coef at 90 degrees, straight up.
                                    // Tokens matching no branch are skipped.
                                    if (shapeToken.Length > 0 && shapeToken[0] == '0' && shapeToken.Trim("0123456789ABCDEFabcdef".ToCharArray()).Length == 0)
                                    {
                                        arc_len = 0.0;
                                        if (shapeToken.Length > 1)
                                        {
                                            // Strips the leading '0' and the direction digit; the
                                            // length is hex like the whole token.
                                            string ls = shapeToken.Substring(1, shapeToken.Length - 2);
                                            arc_len = int.Parse(ls, System.Globalization.NumberStyles.HexNumber) * coef;
                                        }
                                        string s_a = "" + shapeToken[shapeToken.Length - 1];
                                        pre_r = new UV(arc_len, 0.0);
                                        angle = int.Parse(s_a, System.Globalization.NumberStyles.HexNumber) * 22.5 * M_PI / 180.0;
                                        double sin_u = Math.Sin(angle) * pre_r.U;
                                        double cos_u = Math.Cos(angle) * pre_r.U;
                                        // pre_r starts as (length, 0), so the rotation reduces to
                                        // length times (cos, sin).
                                        pre_r = new UV(cos_u - Math.Sin(angle) * pre_r.V, Math.Cos(angle) * pre_r.V + sin_u);
                                        if (dec) { add_point(pp, X, Y); }
                                        X += pre_r.U;
                                        Y += pre_r.V;
                                        if (dec) { add_point(pp, X, Y); }
                                        continue;
                                    }
                                }
                                // Drops the '*' from the name field.
                                str = str.Substring(1);
                                // Once a symbol name starts with '0', names and subshape codes are
                                // read as hex for this and all later symbols.
                                if (!hexc_is_used && str[0] != '0') { hexc_is_used = false; } else { hexc_is_used = true; }
                                if (hexc_is_used)
                                {
                                    // Dictionary.Add throws on a code already stored, so a
                                    // duplicate symbol code stops the load; the pen's end X is
                                    // stored as the width.
                                    pSymbs.Add(int.Parse(str, System.Globalization.NumberStyles.HexNumber), new VSymbol(X, pp));
                                }
                                else
                                {
                                    // Decimal names are parsed as a number and truncated to int,
                                    // e.g. "65" becomes key 65.
                                    pSymbs.Add((int)double.Parse(str), new VSymbol(X, pp));
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Отрезки символа парами концов, масштаб size к высоте шрифта, сдвиг в position;
    /// width - шаг пера до следующего символа. Нет символа - пустой список и width = 0.
    /// </summary>
    public List<UV> GetSymbolLines(char symbol, double size, UV position, out double width)
    {
        List<UV> lines = new List<UV>();
        width = 0.0;
        VSymbol vs;
        // The char converts to its UTF-16 code for the lookup, so 'A' finds the symbol stored
        // under 65.
        if (!pSymbs.TryGetValue(symbol, out vs))
            return lines;
        // Example: heigth 9 and size 3 give k = 1/3, so a stored point (6, 9) lands at position
        // plus (2, 3), and a pen end X of 6 gives width 2.
        double k = size / heigth;
        // The last point of pSymb is where the pen ends, not a segment end.
        for (int i = 0; i < vs.pSymb.Count - 1; i++)
            lines.Add(new UV(vs.pSymb[i].U * k + position.U, vs.pSymb[i].V * k + position.V));
        width = vs.w * k;
        return lines;
    }
}
