/*
 * Sends HTTP POST requests and hashes strings. Both PostData overloads only build a body and a
 * content type and pass them to Send, which applies the shared proxy in wp, writes the body, reads
 * the whole reply with the given encoding and turns a "ck_code=" reply into an exception. The
 * multipart overload wraps each field in a part under a new random boundary and reads the file
 * field's bytes from disk. MD5 stands apart from the requests.
 */
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Text;

namespace Utility
{
    /// <summary>
    /// 网络请求与加密
    /// </summary>
    public class Util
    {
        /// <summary>
        /// 代理；null为直接连接
        /// </summary>
        public static IWebProxy wp = null;

        /// <summary>
        /// POST表单数据并返回应答。A failed connection or HTTP status stays a WebException; a reply that
        /// starts with "ck_code=" is the service's error and is thrown with the reply as its message.
        /// </summary>
        public static string PostData(string url, string data, Encoding requestEncoding, Encoding responseEncoding)
        {
            // The data is sent as given, only turned into bytes, so field values must already be
            // URL-encoded.
            return Send(url, "application/x-www-form-urlencoded", requestEncoding.GetBytes(data), responseEncoding);
        }

        /// <summary>
        /// POST multipart/form-data: every field is one part, and the "file" field is a path whose
        /// bytes are sent as the file part.
        /// </summary>
        public static string PostData(string url, string data, Encoding requestEncoding, Encoding responseEncoding, string contentType, Hashtable fields)
        {
            // A GUID without dashes gives "----" and 32 hex digits, a string very unlikely to
            // appear inside any part's content.
            string boundary = "----" + Guid.NewGuid().ToString("N");
            MemoryStream body = new MemoryStream();
            // Hashtable enumeration order is unspecified, so the parts may go out in any order.
            foreach (DictionaryEntry field in fields)
            {
                string name = field.Key.ToString();
                string head = "--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + name + "\"";
                byte[] content;
                if (name == "file")
                {
                    // Only the file name goes into the header; the value itself is the local path
                    // read on the next line.
                    head += "; filename=\"" + Path.GetFileName(field.Value.ToString()) + "\"\r\nContent-Type: application/octet-stream";
                    content = File.ReadAllBytes(field.Value.ToString());
                }
                else
                {
                    // Convert.ToString turns a null value into an empty string, so a null field
                    // becomes an empty part.
                    content = requestEncoding.GetBytes(Convert.ToString(field.Value));
                }
                // A blank line separates each part's headers from its content.
                byte[] headBytes = requestEncoding.GetBytes(head + "\r\n\r\n");
                body.Write(headBytes, 0, headBytes.Length);
                body.Write(content, 0, content.Length);
                // CR LF ends the content before the next boundary line.
                body.Write(new byte[] { 13, 10 }, 0, 2);
            }
            // The boundary with a trailing "--" closes the body.
            byte[] end = requestEncoding.GetBytes("--" + boundary + "--\r\n");
            body.Write(end, 0, end.Length);
            // The caller's content type, such as multipart/form-data, gets the boundary appended
            // so the receiver can split the parts.
            return Send(url, contentType + "; boundary=" + boundary, body.ToArray(), responseEncoding);
        }

        private static string Send(string url, string contentType, byte[] body, Encoding responseEncoding)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "POST";
            request.Proxy = wp;
            request.ContentType = contentType;
            // The body is fully built beforehand, so its exact length is known and is written in
            // one piece.
            request.ContentLength = body.Length;
            using (Stream s = request.GetRequestStream())
            {
                s.Write(body, 0, body.Length);
            }
            string reply;
            using (WebResponse response = request.GetResponse())
            using (StreamReader reader = new StreamReader(response.GetResponseStream(), responseEncoding))
            {
                reply = reader.ReadToEnd();
            }
            // Checked only after a successful HTTP response: the service reports its own errors in
            // the body, and the whole reply becomes the exception's message.
            if (reply.StartsWith("ck_code="))
            {
                throw new Exception(reply);
            }
            return reply;
        }

        /// <summary>
        /// UTF-8字节的MD5，小写十六进制
        /// </summary>
        public static string MD5(string str)
        {
            using (System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create())
            {
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(str));
                StringBuilder sb = new StringBuilder();
                foreach (byte b in hash)
                {
                    // "x2" gives two lowercase hex digits per byte, for example byte 10 gives
                    // "0a", so the 16-byte hash becomes 32 characters.
                    sb.Append(b.ToString("x2"));
                }
                return sb.ToString();
            }
        }
    }
}
