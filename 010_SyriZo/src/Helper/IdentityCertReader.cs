/*
 * Finds an e-mail address for the current Windows user. It takes the first certificate in the
 * user's personal store whose subject name matches the login name, formats that certificate's
 * Subject Alternative Name extension as text, and returns the first e-mail-shaped match. It
 * returns null when no certificate, extension or match is found.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;

namespace SyriZo.Helper
{
    public static class IdentityCertReader
    {
        public static string getEmail()
        {
            string email = null;
            X509Store store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            try
            {
                store.Open(OpenFlags.ReadOnly);
                // FindBySubjectName can match part of the subject name, so several certificates
                // may qualify. Passing false keeps expired or untrusted certificates in the
                // results.
                X509Certificate2Collection collection = store.Certificates.Find(X509FindType.FindBySubjectName, Environment.UserName, false);

                if (collection.Count > 0)
                {
                    X509Certificate2 certificate = collection[0];

                    //Lets iterate through extensions to get SAN tags     
                    var sanString = certificate.Extensions.Cast<X509Extension>()
                            .Where(n => n.Oid.Value == "2.5.29.17")
                            .Select(n => new AsnEncodedData(n.Oid, n.RawData))
                            .Select(n => n.Format(true))
                            .FirstOrDefault();
                    if (sanString != null)
                    {
                        Regex rx = new Regex(@"\w+([-+.]\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*",
                                RegexOptions.IgnoreCase);
                        MatchCollection matches = rx.Matches(sanString);
                        if (matches.Count > 0)
                        {
                            email = matches[0].Value;
                        }
                    }
                }
            }
            finally
            {
                // Runs even when Find, Format or the regex throws, so the store is closed on every
                // exit.
                store.Close();
            }

            return email;
        }
    }
}
