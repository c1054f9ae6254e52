using System.Xml;
using System.Net;
using System.IO;

namespace MsnBrimelin
{
    class BrimelinClient
    {
        internal string RandomQuoteUrl;
        internal string MyBrimelinQuoteUrl;
        internal string UserName;
        

        /// <summary>
        /// Any network or parse error yields an empty string, so the status message is cleared
        /// rather than the add-in failing.
        /// </summary>
        private string GetQuote(string url)
        {
            try
            {
                WebRequest wrq = WebRequest.Create(url);
                wrq.ContentType = "text/plain";
                StreamReader sr = new StreamReader(wrq.GetResponse().GetResponseStream());

                try
                {
                    return ParseQuote(sr.ReadToEnd());
                }
                finally
                {
                    sr.Close();
                }
            }
            catch
            {
                return "";
            }

        }

        internal string GetRandomQuote()
        {

            return GetQuote(RandomQuoteUrl);

        }

        internal string GetUserQuote()
        {


            // The user name is appended directly to the base address, so that address must end
            // where the name belongs.
            return GetQuote(MyBrimelinQuoteUrl + UserName);
        }

        private string ParseQuote(string grossContent)
        {
            string content;
            string authorName = "";
            string quote = "";

            // This strips a document.write script wrapper and its quoting so that only the markup
            // remains.
            content = grossContent.Replace("document.write(", "")
                .Replace("\");", "")
                .Replace("\\", "").Replace("\"", "");

            content = @"<?xml version=""1.0"" encoding=""utf-8"" ?>" + content;

            XmlDocument xDom = new XmlDocument();
            // With no resolver, external entities and DTDs in the response are not fetched.
            xDom.XmlResolver = null;
            xDom.InnerXml = content;

            // The first link holds the quote and the second the author; with fewer links the
            // result is just " - ".
            if (xDom.GetElementsByTagName("a").Count >= 2)
            {
                quote = xDom.GetElementsByTagName("a")[0].InnerText;
                authorName = xDom.GetElementsByTagName("a")[1].InnerText;
            }


            return quote +" - "+authorName;


        }
    }
}
