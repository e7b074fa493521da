using System;
using System.Net;

namespace DRALETO.Encoder.Utils
{
	/// <summary>
	/// Derived implementation of WebClient that overrides the default
	/// web request timeout.
	/// </summary>
	/// <seealso cref="System.Net.WebClient" />
	internal class WebClientWithTimeout : WebClient
	{
		/// <summary>
		/// Returns a <see cref="T:System.Net.WebRequest" /> object for the specified resource.
		/// </summary>
		/// <param name="uri">A <see cref="T:System.Uri" /> that identifies the resource to request.</param>
		/// <returns>
		/// A new <see cref="T:System.Net.WebRequest" /> object for the specified resource.
		/// </returns>
		protected override WebRequest GetWebRequest(Uri uri)
		{
			// Get web request
			var request = base.GetWebRequest(uri);

			// Set timeout to 5s.
			request.Timeout = 5 * 1000;

			// The 5 s timeout applies to every request made through this client, including the
			// async ones started by AxisIPCameraControl.
			return request;
		}
	}
}
