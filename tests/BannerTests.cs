/*
 * Starts a local HTTP listener that serves files from the stubs directory, then reloads the main
 * menu so that its banner request is answered. It then checks that the banner shows and that
 * clicking it opens a store link.
 */
using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using Example;
using UnityEngine;
using Xunit;

namespace Tests {
	public class BannerTests : GameTest {
		// Serves stubs/banners at the address the MainMenu scene points the banner at
		static HttpListener Serve () {
			// Climbs parent directories from the test binaries until one holds stubs/banners.
			string dir = AppContext.BaseDirectory;
			while (!Directory.Exists (Path.Combine (dir, "stubs", "banners"))) dir = Path.GetDirectoryName (dir);
			var listener = new HttpListener ();
			listener.Prefixes.Add ("http://127.0.0.1:8000/banners/");
			listener.Start ();
			// GetContext blocks for each request. Exceptions, such as the one thrown when the
			// listener stops, are swallowed, and the loop exits once IsListening turns false.
			Task.Run (() => {
				while (listener.IsListening) {
					try {
						HttpListenerContext c = listener.GetContext ();
						// The URL path is mapped under stubs, and a missing file is answered with
						// 404 and no body.
						string file = Path.Combine (dir, "stubs", c.Request.Url.AbsolutePath.TrimStart ('/'));
						c.Response.StatusCode = File.Exists (file) ? 200 : 404;
						if (File.Exists (file)) c.Response.OutputStream.Write (File.ReadAllBytes (file));
						c.Response.Close ();
					} catch (Exception) { }
				}
			});
			return listener;
		}

		[Fact]
		public void BannerFromTheServerOpensItsApp () {
			Run ("wait 0.5");
			Assert.DoesNotContain ("[Banner]", Screen);
			using (HttpListener server = Serve ()) {
				// The first menu load had no server and shows no banner, so the scene is loaded
				// again while the server runs.
				Engine.LoadScene ("MainMenu");
				Run ("wait 0.5");
				Assert.Contains ("[Banner]", Screen);
				Run ("click Banner");
				server.Stop ();
			}
			Assert.Contains ("[open url] market://details?id=com.fenvatia.survivalisland3", Output);
			Assert.DoesNotContain ("[Banner]", Screen);
		}
	}
}
