/*
 * Declares the token kinds, from tag delimiters, names and atoms to text, comments and end of
 * input.
 */
namespace Veldedor.Core.Helpers
{
    enum HtmlTokenType
    {
        OpeningTagStart,
        ClosingTagStart,
        TagEnd,
        EmptyTagEnd,
        EqualSign,
        Name,
        Atom,
        Text,
        Comment,
        EOF
    }
}
