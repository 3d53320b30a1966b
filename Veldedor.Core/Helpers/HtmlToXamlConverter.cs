/*
 * Tokenize first splits the whole string into a flat token list, and ConvertHtmlToXaml then walks
 * that list with a stack of open XAML elements, each paired with the HTML tag that opened it. A
 * tag opens its element once its end token arrives, a closing tag pops the stack down to its
 * match, and text becomes a Run. Prepare closes or inserts wrapper elements so that each element
 * lands in a parent that may hold it.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Security;
using System.Text;
using System.Text.RegularExpressions;

namespace Veldedor.Core.Helpers
{
    /// <summary>
    /// Turns the service's HTML (paragraphs, line breaks, bold, italic, lists, headings) into
    /// FlowDocument XAML. Other tags are dropped and their text kept.
    /// </summary>
    public static class HtmlToXamlConverter
    {
        public static string ConvertHtmlToXaml(string html, bool asFlowDocument)
        {
            var root = asFlowDocument ? "FlowDocument" : "Section";
            var xaml = new StringBuilder("<" + root + " xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\">");
            // Éléments ouverts : nom XAML et balise HTML qui l'a ouvert (null si ouvert implicitement).
            var open = new List<KeyValuePair<string, string>>();
            // Holds the opening tag whose attributes are being read until its > or /> arrives, so
            // attribute, comment and EOF tokens pass through the switch unused.
            string tag = null;

            foreach (var token in Tokenize(html ?? ""))
            {
                switch (token.Key)
                {
                    case HtmlTokenType.OpeningTagStart:
                        tag = token.Value;
                        break;
                    case HtmlTokenType.TagEnd:
                    case HtmlTokenType.EmptyTagEnd:
                        if (tag != null) OpenTag(xaml, open, tag, token.Key == HtmlTokenType.EmptyTagEnd);
                        tag = null;
                        break;
                    case HtmlTokenType.ClosingTagStart:
                        // Pops everything from the last element opened by this HTML tag upwards,
                        // so unclosed inner tags and Prepare's wrappers close with it: in
                        // "<p><b>x</p>" the stack Paragraph, Bold loses both. With no open match
                        // the index is -1 and nothing closes.
                        var index = open.FindLastIndex(e => e.Value == token.Value);
                        while (index >= 0 && open.Count > index) Pop(xaml, open);
                        break;
                    case HtmlTokenType.Text:
                        // Les blancs se réduisent à une espace ; entre deux blocs ils ne comptent pas.
                        var text = WebUtility.HtmlDecode(Regex.Replace(token.Value, "[ \t\r\n]+", " "));
                        // For example, the space in "<ul> <li>" has List on top, so it is dropped
                        // instead of forcing a ListItem and a Paragraph into the list.
                        if (text == " " && !(IsInline(Top(open)) || Top(open) == "Paragraph")) break;
                        Prepare(xaml, open, "Run");
                        // Une valeur qui commence par { serait lue comme une extension de balisage : {} l'échappe.
                        xaml.Append("<Run Text=\"" + (text.StartsWith("{") ? "{}" : "") + SecurityElement.Escape(text) + "\" />");
                        break;
                }
            }

            while (open.Count > 0) Pop(xaml, open);
            return xaml.Append("</" + root + ">").ToString();
        }

        /// <summary>
        /// Tags outside the switch open nothing, so their text goes to the current parent and their
        /// closing tag finds no match.
        /// </summary>
        private static void OpenTag(StringBuilder xaml, List<KeyValuePair<string, string>> open, string tag, bool empty)
        {
            string element, attributes = "";
            switch (tag)
            {
                case "p": element = "Paragraph"; break;
                case "div": element = "Section"; break;
                case "ul": element = "List"; break;
                case "ol": element = "List"; attributes = " MarkerStyle=\"Decimal\""; break;
                case "li": element = "ListItem"; break;
                case "b": case "strong": element = "Bold"; break;
                case "i": case "em": element = "Italic"; break;
                case "u": element = "Underline"; break;
                case "br":
                    Prepare(xaml, open, "LineBreak");
                    xaml.Append("<LineBreak />");
                    return;
                case "h1": case "h2": case "h3": case "h4": case "h5": case "h6":
                    element = "Paragraph";
                    // tag[1] is the heading digit: h1 gives 28 - 2 = 26 and h6 gives 16.
                    attributes = " FontWeight=\"Bold\" FontSize=\"" + (28 - 2 * (tag[1] - '0')) + "\"";
                    break;
                default: return;
            }
            // A self-closed mapped tag such as <p/> opens nothing; br is handled above, so <br>
            // and <br/> both give a LineBreak and neither is pushed.
            if (empty) return;
            Prepare(xaml, open, element);
            xaml.Append("<" + element + attributes + ">");
            // Storing the HTML tag lets its closing tag find this element; elements added by Push
            // store null and close only when something pops them.
            open.Add(new KeyValuePair<string, string>(element, tag));
        }

        /// <summary>
        /// Closes or opens elements until the top one may hold the given element.
        /// </summary>
        private static void Prepare(StringBuilder xaml, List<KeyValuePair<string, string>> open, string element)
        {
            var inline = IsInline(element);
            while (true)
            {
                var top = Top(open);
                var holdsBlocks = top == null || top == "Section" || top == "ListItem";
                // A ListItem goes only in a List, an inline element goes in an inline element or a
                // Paragraph, and anything else goes in the root, a Section or a ListItem.
                if (element == "ListItem" ? top == "List" : inline ? IsInline(top) || top == "Paragraph" : holdsBlocks)
                    return;
                // For example, <li> inside a root Paragraph pops the Paragraph, then pushes a List
                // under the root, then finds List on top and returns.
                if (top == "List")
                    Push(xaml, open, "ListItem");
                else if (holdsBlocks)
                    Push(xaml, open, element == "ListItem" ? "List" : "Paragraph");
                else
                    Pop(xaml, open);
            }
        }

        private static bool IsInline(string element)
        {
            return element == "Run" || element == "LineBreak" || element == "Bold" || element == "Italic" || element == "Underline";
        }

        private static string Top(List<KeyValuePair<string, string>> open)
        {
            return open.Count == 0 ? null : open[open.Count - 1].Key;
        }

        private static void Push(StringBuilder xaml, List<KeyValuePair<string, string>> open, string element)
        {
            xaml.Append("<" + element + ">");
            open.Add(new KeyValuePair<string, string>(element, null));
        }

        private static void Pop(StringBuilder xaml, List<KeyValuePair<string, string>> open)
        {
            xaml.Append("</" + Top(open) + ">");
            open.RemoveAt(open.Count - 1);
        }

        private static List<KeyValuePair<HtmlTokenType, string>> Tokenize(string html)
        {
            var tokens = new List<KeyValuePair<HtmlTokenType, string>>();
            Action<HtmlTokenType, string> add = (type, value) => tokens.Add(new KeyValuePair<HtmlTokenType, string>(type, value));
            var i = 0;
            while (i < html.Length)
            {
                var next = i + 1 < html.Length ? html[i + 1] : ' ';
                // A < starts markup only before a letter, / or !; otherwise it begins text that
                // runs to the next <, so "1 < 2" gives the text tokens "1 " and "< 2".
                if (html[i] != '<' || !(char.IsLetter(next) || next == '/' || next == '!'))
                {
                    var end = html.IndexOf('<', i + 1);
                    end = end < 0 ? html.Length : end;
                    add(HtmlTokenType.Text, html.Substring(i, end - i));
                    i = end;
                }
                else if (next == '!')
                {
                    // A comment ends after -->, and any other <! construct ends after >; either
                    // runs to the end if it is never closed.
                    var isComment = string.CompareOrdinal(html, i, "<!--", 0, 4) == 0;
                    var end = isComment ? html.IndexOf("-->", i, StringComparison.Ordinal) : html.IndexOf('>', i);
                    end = end < 0 ? html.Length : end + (isComment ? 3 : 1);
                    add(HtmlTokenType.Comment, html.Substring(i, end - i));
                    i = end;
                }
                else
                {
                    i += next == '/' ? 2 : 1;
                    var start = i;
                    while (i < html.Length && char.IsLetterOrDigit(html[i])) i++;
                    // The name is letters and digits, lowercased so <P> and </p> match; "</" with
                    // no letters gives an empty name, which matches no open element.
                    add(next == '/' ? HtmlTokenType.ClosingTagStart : HtmlTokenType.OpeningTagStart, html.Substring(start, i - start).ToLowerInvariant());
                    ReadAttributes(html, ref i, add);
                }
            }
            add(HtmlTokenType.EOF, "");
            return tokens;
        }

        private static void ReadAttributes(string html, ref int i, Action<HtmlTokenType, string> add)
        {
            var afterEqualSign = false;
            while (i < html.Length)
            {
                var c = html[i];
                if (char.IsWhiteSpace(c)) { i++; continue; }
                if (c == '>') { add(HtmlTokenType.TagEnd, ">"); i++; return; }
                if (c == '/' && i + 1 < html.Length && html[i + 1] == '>') { add(HtmlTokenType.EmptyTagEnd, "/>"); i += 2; return; }
                if (c == '=') { add(HtmlTokenType.EqualSign, "="); i++; afterEqualSign = true; continue; }
                var start = i;
                if (c == '"' || c == '\'')
                {
                    var end = html.IndexOf(c, i + 1);
                    i = end < 0 ? html.Length : end + 1;
                    // The quotes are dropped; an unterminated quote runs to the end, and Math.Max
                    // keeps the length at zero when a lone quote is the last character.
                    add(HtmlTokenType.Atom, html.Substring(start + 1, Math.Max(0, i - start - 2)));
                }
                else
                {
                    while (i < html.Length && !char.IsWhiteSpace(html[i]) && "=>\"'".IndexOf(html[i]) < 0 && !(html[i] == '/' && i + 1 < html.Length && html[i + 1] == '>')) i++;
                    // A bare word is an Atom only right after =, and a Name otherwise: in a=b c, a
                    // and c are names and b is an atom.
                    add(afterEqualSign ? HtmlTokenType.Atom : HtmlTokenType.Name, html.Substring(start, i - start));
                }
                afterEqualSign = false;
            }
        }
    }
}
