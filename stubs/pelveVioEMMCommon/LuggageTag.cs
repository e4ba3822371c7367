// Stand-in for the maker's e-mail-management common library (pelveVioEMMCommon): the filing tag carried in an e-mail subject, "[FirmID:moniker]" or "[FirmID:moniker:P]" when private.
using System.Text.RegularExpressions;

namespace pelveVioEMMCommon
{
    public class LuggageTag
    {
        public const int MaxSubjectLength = 255;

        public string FirmID { get; private set; }
        public string Moniker { get; private set; }
        public bool IsPrivate { get; private set; }
        public string Text => Format(FirmID, Moniker, IsPrivate);

        public static string Format(string firmID, string moniker, bool isPrivate)
        {
            return "[" + firmID + ":" + moniker + (isPrivate ? ":P" : string.Empty) + "]";
        }

        private static Regex TagPattern()
        {
            return new Regex(@"\[" + Regex.Escape(ConfigFileReader.FirmID) + @":([^\]\s:]+)(:P)?\]");
        }

        public static bool TryParse(object subject, out LuggageTag result)
        {
            result = null;
            string text = subject?.ToString();
            if (string.IsNullOrEmpty(text))
            {
                return false;
            }
            Match match = TagPattern().Match(text);
            if (!match.Success)
            {
                return false;
            }
            result = new LuggageTag { FirmID = ConfigFileReader.FirmID, Moniker = match.Groups[1].Value, IsPrivate = match.Groups[2].Success };
            return true;
        }

        public static string RemoveTags(string subject)
        {
            return string.IsNullOrEmpty(subject) ? subject : TagPattern().Replace(subject, string.Empty).Trim();
        }

        public static string ExtractDuplicateLuggageTags(object subject)
        {
            string text = subject?.ToString();
            if (string.IsNullOrEmpty(text))
            {
                return null;
            }
            MatchCollection matches = TagPattern().Matches(text);
            if (matches.Count < 2)
            {
                return null;
            }
            string first = matches[0].Value;
            return first + " " + RemoveTags(text);
        }
    }
}
