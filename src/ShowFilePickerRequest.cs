/*
 * Pairs a script handler with the URL to open in the file picker.
 */
namespace teldeRa
{
    public class ShowFilePickerRequest
    {
        public readonly EMMScriptHandler Handler;
        public readonly string Url;
        public ShowFilePickerRequest(EMMScriptHandler handler, string sUrl)
        {
            this.Handler = handler;
            this.Url = sUrl;
        }
    }
}
