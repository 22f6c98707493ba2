// Stand-in for Android.Text.Html/ISpanned: HTML turned into plain styled text (here: its text only).
using System.Net;
using System.Text.RegularExpressions;

namespace Android.Text
{
    public interface ISpanned : Java.Lang.ICharSequence { }

    public static class Html
    {
        public static ISpanned FromHtml(string source) =>
            new Spanned(WebUtility.HtmlDecode(Regex.Replace(source ?? "", "<[^>]*>", "")));

        sealed class Spanned : Java.Lang.Object, ISpanned
        {
            readonly string text;
            public Spanned(string text) { this.text = text; }
            public override string ToString() => text;
        }
    }
}
