/*
 * Downloads a page and parses it into an HtmlAgilityPack document, and searches a parsed tree for
 * nodes. GetHtmlDocument wraps the BeginGetResponse/EndGetResponse pair in a Task and returns null
 * on any failure, so callers must check for null. The previous-sibling search checks siblings
 * only. The next-sibling searches also descend depth first into each sibling's children before
 * moving on. Subtree searches use Descendants and return a new list each time.
 */
using HtmlAgilityPack;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;

namespace PetanqueCalendriers.Geslico
{
    public class HtmlHelper
    {
        public static string _responseBody;
        public static IAsyncResult _asyncResult;

        public static async Task<HtmlDocument> GetHtmlDocument(string webpageUrl)
        {
            try
            {
                // The cast to HttpWebRequest throws for schemes that do not produce one, and that
                // failure lands in the catch below.
                var webRequest = (HttpWebRequest)WebRequest.Create(new Uri(webpageUrl));

                // use of Task.Factory.FromAsync to convert APM pattern to TAP instead (http://msdn.microsoft.com/en-us/library/hh873178.aspx)
                // which is await compilable
                using var webResponse = await Task.Factory.FromAsync(webRequest.BeginGetResponse, webRequest.EndGetResponse, null);

                //answer contents
                using var webStream = webResponse.GetResponseStream();
                using var responseReader = new StreamReader(webStream);
                // The whole body is read into memory before parsing.
                string response = await responseReader.ReadToEndAsync();

                HtmlDocument doc = new HtmlDocument();
                doc.LoadHtml(response);
                return doc;
            }
            catch (Exception ex)
            {
                // Any failure returns null, including a bad URL, a network error, or an error
                // status that HttpWebRequest raises as WebException.
                return null;
            }
        }

        /// <summary>
        /// Expects the request as AsyncState and writes the body into the shared static
        /// _responseBody.
        /// </summary>
        private static void ReadWebRequestCallback(IAsyncResult callbackResult)
        {
            HttpWebRequest myRequest = (HttpWebRequest)callbackResult.AsyncState;
            HttpWebResponse myResponse = (HttpWebResponse)myRequest.EndGetResponse(callbackResult);
            using (StreamReader httpwebStreamReader = new StreamReader(myResponse.GetResponseStream()))
            {
                _responseBody = httpwebStreamReader.ReadToEnd();
            }
        }

        public static HtmlNode FindPreviousSiblingWithAttribute(HtmlNode node, string elementTypeName, string attributeName, string attributeValue)
        {
            // Starts at the previous sibling, so the given node itself is never returned.
            node = node.PreviousSibling;
            while (node != null)
            {
                // Name and attribute value must match exactly; for example, a class attribute
                // holding several classes only matches the full string.
                if (node.Name == elementTypeName && node.Attributes != null)
                {
                    if (node.Attributes[attributeName] != null)
                    {
                        if (node.Attributes[attributeName].Value == attributeValue)
                        {
                            return node;
                        }
                    }
                }
                node = node.PreviousSibling;
            }
            return null;
        }

        public static HtmlNode FindNextSiblingWithAttribute(HtmlNode node, string elementTypeName, string attributeName, string attributeValue)
        {
            node = node.NextSibling;
            while (node != null)
            {
                if (node.Name == elementTypeName && node.Attributes != null)
                {
                    if (node.Attributes[attributeName] != null)
                    {
                        if (node.Attributes[attributeName].Value == attributeValue)
                        {
                            return node;
                        }
                    }
                }

                // For each sibling, its own test comes before its subtree, and its subtree comes
                // before the next sibling; a match nested inside an earlier sibling therefore wins
                // over a later sibling.
                if (node.FirstChild != null)
                {
                    HtmlNode res = FindNextSiblingWithAttribute(node.FirstChild, elementTypeName, attributeName, attributeValue);
                    if (res != null)
                    {
                        return res;
                    }
                }

                node = node.NextSibling;

            }
            return null;
        }

        public static HtmlNode FindNextElement(HtmlNode node, string elementTypeName)
        {
            node = node.NextSibling;
            while (node != null)
            {
                // Returns the first element of that name found in the same depth-first order as
                // FindNextSiblingWithAttribute.
                if (node.Name == elementTypeName && node.Attributes != null)
                {
                    return node;
                }

                if (node.FirstChild != null)
                {
                    HtmlNode res = FindNextElement(node.FirstChild, elementTypeName);
                    if (res != null)
                    {
                        return res;
                    }
                }
                node = node.NextSibling;
            }
            return null;
        }
        public static List<HtmlNode> FindSubElementsWithAttribute(HtmlDocument doc, string elementTypeName, string attributeName, string attributeValue)
        {
            return FindSubElementsWithAttribute(doc.DocumentNode, elementTypeName, attributeName, attributeValue);
        }
        public static List<HtmlNode> FindSubElements(HtmlNode node, string elementTypeName)
        {
            // Descendants searches at any depth below the node but not the node itself.
            return new List<HtmlNode>(node.Descendants(elementTypeName));
        }

        public static List<HtmlNode> FindSubElementsWithAttribute(HtmlNode node, string elementTypeName, string attributeName, string attributeValue)
        {
            // Nodes lacking the attribute are filtered out first, so the value comparison never
            // reads a missing attribute.
            return new List<HtmlNode>(node.Descendants(elementTypeName).Where(n => n.Attributes != null && n.Attributes[attributeName] != null).Where(n => n.Attributes[attributeName].Value == attributeValue));
        }

        public static string ConvertToText(string text)
        {
            // Trimming happens before decoding, so whitespace produced by entities survives; for
            // example, "&nbsp;x" decodes to a non-breaking space followed by x.
            return WebUtility.HtmlDecode(text.Trim());
        }
    }
}
