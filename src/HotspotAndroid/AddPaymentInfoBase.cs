using System.IO;
using System.Net;

namespace HotspotAndroid
{
    /// <summary>
    /// Base of the preprocessed Razor template AddPaymentInfo: Execute writes the page through
    /// WriteLiteral (as is) and Write (HTML-encoded); GenerateString returns it.
    /// </summary>
    public abstract class AddPaymentInfoBase
    {
        private TextWriter writer;

        public abstract void Execute ();

        public void WriteLiteral (string text)
        {
            writer.Write (text);
        }

        public void Write (object value)
        {
            if (value != null)
                writer.Write (WebUtility.HtmlEncode (value.ToString ()));
        }

        public string GenerateString ()
        {
            using (var stringWriter = new StringWriter ())
            {
                writer = stringWriter;
                Execute ();
                writer = null;
                return stringWriter.ToString ();
            }
        }
    }
}
