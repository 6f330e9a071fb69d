/*
 * Splits protobuf text-format map data into tokens after dropping everything from # to the end of
 * each line. Tokens are quoted strings with escapes, braces, colons and bare words. One cursor,
 * pos, shared by every method, walks the tokens. ParseMultiple turns each top-level block of the
 * requested name into a MapArea. ReadArea keeps the block's id, overlap ids and polygon points,
 * and SkipValue passes over everything else. Each reader is entered at or just after an opening
 * brace and leaves pos just past its closing brace.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;

namespace ApolloParser
{
    public class MapId
    {
        public string IdValue;
    }

    public class MapPoint
    {
        public double X;
        public double Y;
        public double Z;
    }

    public class MapPolygon
    {
        public List<MapPoint> Points = new List<MapPoint>();
    }

    public class MapArea
    {
        public MapId Id = new MapId();
        public MapPolygon Polygon = new MapPolygon();
        public List<MapId> OverlapIds = new List<MapId>();
    }

    /// <summary>
    /// Reads the blocks of one name from an HD map in protobuf text format.
    /// </summary>
    public class CrosswalkParser
    {
        /// <summary>
        /// For id: { id: "cw_1" } the tokens are id, :, {, id, :, "cw_1", }. A quoted string stays
        /// one token, with its quotes and escapes included.
        /// </summary>
        static readonly Regex token = new Regex("\"(?:[^\"\\\\]|\\\\.)*\"|[{}:]|[^\\s{}:\"]+");

        List<string> tokens;
        int pos;

        public List<MapArea> ParseMultiple(string text, string blockName)
        {
            tokens = new List<string>();
            foreach (Match m in token.Matches(Regex.Replace(text, "#.*", "")))
            {
                tokens.Add(m.Value);
            }
            pos = 0;
            var areas = new List<MapArea>();
            while (pos < tokens.Count)
            {
                string name = tokens[pos++];
                // Only a name followed directly by a brace opens a block. A top-level crosswalk: {
                // goes to SkipValue instead, as does any other top-level field.
                if (name == blockName && Peek() == "{")
                {
                    pos++;
                    areas.Add(ReadArea());
                }
                else
                {
                    SkipValue();
                }
            }
            return areas;
        }

        MapArea ReadArea()
        {
            var area = new MapArea();
            while (pos < tokens.Count && tokens[pos] != "}")
            {
                string name = tokens[pos++];
                if (name == "id" && Peek() == "{")
                {
                    // ReadId is entered at the brace. If an area has a second id, it replaces the
                    // first.
                    area.Id = ReadId();
                }
                else if (name == "overlap_id" && Peek() == "{")
                {
                    area.OverlapIds.Add(ReadId());
                }
                else if (name == "polygon" && Peek() == "{")
                {
                    // Steps inside the polygon. Point blocks become MapPoints, other fields are
                    // skipped, and the pos++ after the loop steps past the closing brace.
                    pos++;
                    while (pos < tokens.Count && tokens[pos] != "}")
                    {
                        if (tokens[pos++] == "point" && Peek() == "{")
                        {
                            area.Polygon.Points.Add(ReadPoint());
                        }
                        else
                        {
                            SkipValue();
                        }
                    }
                    pos++;
                }
                else
                {
                    SkipValue();
                }
            }
            pos++;
            return area;
        }

        MapId ReadId()
        {
            var id = new MapId();
            foreach (var field in ReadFields())
            {
                if (field.Key == "id")
                {
                    // Strips the surrounding quotes and unescapes the rest, so "cw_1" becomes cw_1
                    // and an escaped quote inside becomes a plain quote.
                    id.IdValue = Regex.Unescape(field.Value.Trim('"'));
                }
            }
            return id;
        }

        MapPoint ReadPoint()
        {
            var point = new MapPoint();
            foreach (var field in ReadFields())
            {
                // Every scalar field is parsed as a double before its key is checked, so a
                // non-numeric scalar inside a point throws FormatException. point { x: 1.5 y: -2 }
                // gives (1.5, -2, 0).
                double value = double.Parse(field.Value, CultureInfo.InvariantCulture);
                if (field.Key == "x") point.X = value;
                else if (field.Key == "y") point.Y = value;
                else if (field.Key == "z") point.Z = value;
            }
            return point;
        }

        List<KeyValuePair<string, string>> ReadFields()
        {
            var fields = new List<KeyValuePair<string, string>>();
            pos++;
            while (pos < tokens.Count && tokens[pos] != "}")
            {
                string name = tokens[pos++];
                // Only name: scalar pairs are collected. Both name: { ... } and name { ... } are
                // skipped whole.
                if (Peek() == ":" && pos + 1 < tokens.Count && tokens[pos + 1] != "{")
                {
                    fields.Add(new KeyValuePair<string, string>(name, tokens[pos + 1]));
                    pos += 2;
                }
                else
                {
                    SkipValue();
                }
            }
            pos++;
            return fields;
        }

        /// <summary>
        /// Skips one field value: an optional colon, then either a single token or a whole brace
        /// group. For { a { } } the depth goes 1, 2, 1, 0 and pos ends just after the last brace;
        /// if a closing brace is missing, skipping stops at the end of the tokens.
        /// </summary>
        void SkipValue()
        {
            if (Peek() == ":")
            {
                pos++;
            }
            if (Peek() != "{")
            {
                pos++;
                return;
            }
            int depth = 0;
            do
            {
                if (tokens[pos] == "{") depth++;
                else if (tokens[pos] == "}") depth--;
                pos++;
            }
            while (depth > 0 && pos < tokens.Count);
        }

        string Peek()
        {
            return pos < tokens.Count ? tokens[pos] : null;
        }
    }
}
