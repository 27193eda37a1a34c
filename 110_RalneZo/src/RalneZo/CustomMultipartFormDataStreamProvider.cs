/*
 * Multipart upload provider that saves each file part under the client's file name, cut to its
 * last path segment.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web;

namespace RalneZo
{
	public class CustomMultipartFormDataStreamProvider : MultipartFormDataStreamProvider
	{
		public CustomMultipartFormDataStreamProvider(string path) : base(path) { }

		public override string GetLocalFileName(HttpContentHeaders headers)
		{
			string name = (string.IsNullOrWhiteSpace(headers.ContentDisposition.FileName) ? "NoName" : headers.ContentDisposition.FileName).Replace("\"", string.Empty);
			// For example, "C:\tmp\a.txt" becomes "a.txt"; blank, "." or ".." become NoName.
			name = name.Substring(name.LastIndexOfAny(new char[] { '/', '\\', ':' }) + 1);
			if (string.IsNullOrWhiteSpace(name) || name.Trim() == "." || name.Trim() == "..")
				return "NoName";
			return name;
		}
	}
}
