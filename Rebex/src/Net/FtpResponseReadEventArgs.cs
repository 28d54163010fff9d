using System;

namespace Rebex.Net
{
    /// <summary>
    /// Provides data for the <see cref="Ftp.ResponseRead"/> event.
    /// </summary>
	public class FtpResponseReadEventArgs : System.EventArgs
	{
		/// <summary>
		/// Response is a server's reply which was read from connection by <see cref="Ftp"/> instance.
		/// </summary>
		private string _response;    

		/// <summary>
		/// Initializes a new instance of <see cref="FtpResponseReadEventArgs"/> class.
		/// </summary>
		/// <param name="response">Server response which has been readen.</param>
		public FtpResponseReadEventArgs(string response) 
        {
            // Stored as passed; null is not rejected.
            _response = response;
        }
        
		/// <summary>
		/// Gets the response which has been read from the server.
		/// </summary>
		public string Response
        {
            get
            {
                return _response;
            }
        }
	}
}
