/*
 * Checks whether a string looks like an e-mail address in two regex passes. The first converts the
 * domain to its ASCII form with IdnMapping. The second matches the whole address against a format
 * pattern. A regex timeout or a domain IdnMapping rejects gives false.
 */
using System.Text.RegularExpressions;
using System;
using System.Globalization;

namespace HotspotShared
{
    public class EmailValidator 
    {
        /// <summary>
        /// Set by DomainMapper during the replace and reset at the start of each IsValidEmail call,
        /// so calls on one instance must not overlap.
        /// </summary>
        private bool invalid;

        public EmailValidator()
        {
        }

        public bool IsValidEmail(string strIn)
        {
            invalid = false;
            if (String.IsNullOrEmpty(strIn))
                return false;

            // Use IdnMapping class to convert Unicode domain names. 
            try {
                strIn = Regex.Replace(strIn, @"(@)(.+)$", this.DomainMapper,
                                      RegexOptions.None, TimeSpan.FromMilliseconds(200));
            }
            catch (RegexMatchTimeoutException){
                return false;
            }

            if (invalid)
                return false;

            // Return true if strIn is in valid e-mail format. 
            try {
                // The local part is either quoted or begins and ends with a letter or digit with
                // no two dots in a row. The domain is a bracketed four-number literal or dotted
                // labels ending in a 2–24 character label. Case is ignored.
                return Regex.IsMatch(strIn,
                       @"^(?(\"")(\"".+?(?<!\\)\""@)|(([0-9a-z]((\.(?!\.))|[-!#\$%&'\*\+/=\?\^`\{\}\|~\w])*)(?<=[0-9a-z])@))" + 
                       @"(?(\[)(\[(\d{1,3}\.){3}\d{1,3}\])|(([0-9a-z][-\w]*[0-9a-z]*\.)+[a-z0-9][\-a-z0-9]{0,22}[a-z0-9]))$",
                       RegexOptions.IgnoreCase, TimeSpan.FromMilliseconds(250));   
            }
            catch (RegexMatchTimeoutException){
                return false;
            }
        }

        private string DomainMapper(Match match)
        {
            // IdnMapping class with default property values.
            IdnMapping idn = new IdnMapping();

            string domainName = match.Groups[2].Value;
            try
            {
                domainName = idn.GetAscii(domainName);
            }
            catch (ArgumentException)
            {
                invalid = true;
            }
            return match.Groups[1].Value + domainName;
        }
    }

}
