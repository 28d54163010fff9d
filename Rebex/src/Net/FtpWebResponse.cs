using System;
using System.Net;
using System.IO;

namespace Rebex.Net
{

	/// <summary>
	/// Response from the FtpWebRequest.
	/// </summary>
	public class FtpWebResponse : WebResponse
	{
		
		#region Private fields

		//content type
		private const string _contentType = @"binary/octet-stream";

		//headers collection
		private WebHeaderCollection _headers;

		//response stream
		private Stream _stream;

		//uri
		private Uri _uri;

		#endregion Private fields

		#region Construction

		/// <summary>
		/// Headers always hold Content-type binary/octet-stream. The uri is the request URI as
		/// given.
		/// </summary>
		internal FtpWebResponse(Stream stream, Uri uri)
		{
			_headers = new WebHeaderCollection();
			_headers.Add("Content-type", _contentType);
			
			_uri = uri;
			_stream = stream;
		}
		#endregion Construction


		#region Methods

		/// <summary>
		/// Closes the response stream.
		/// </summary>
		public override void Close()
		{
			// GetResponseStream returns this same stream, so closing either the response or the
			// stream ends the download.
			_stream.Close();
		}

		/// <summary>
		/// Returns a response stream capable of returning data from the Internet resource.
		/// </summary>
		/// <returns>A Stream instance for reading responses.</returns>
		public override Stream GetResponseStream()
		{
			return _stream;
		}
		#endregion Methods


		#region Properties


		/// <summary>
		/// Not supported (creates exception).
		/// </summary>
		/// <exception cref="NotSupportedException">In all cases.</exception>
		public override long ContentLength
		{
			// Always throws; the transfer size is not tracked here.
			get
			{
				throw new NotSupportedException(Messages.GetString(typeof (FtpStrings), "WebRequestNotSupported", "ContentLength"));
			}
		}

		/// <summary>
		/// Always binary/octet-stream.
		/// </summary>
		public override string ContentType
		{
			get { return _contentType; }
		}

		/// <summary>
		/// Gets the collection of header name/value pairs associated with the response.
		/// </summary>
		/// <value>A WebHeaderCollection containing the name/value pairs associated with the response.</value>
		public override WebHeaderCollection Headers
		{
			get { return _headers; }
		}
		
		/// <summary>
		/// Gets the URI of the Internet resource that actually responded to the request.
		/// </summary>
		/// <value>A URI instance containing the URI of the Internet resource that responded to the request.</value>
		public override Uri ResponseUri
		{
			get { return _uri; }
		}

		#endregion Properties
		
	}//FtpWebResponse
}
