/*
 * Lists the current user's personal certificate store as display names and adds certificates to
 * it. LoadCertificates rebuilds a cached name list from the store, and Add consults that cache
 * before writing, so loading first keeps duplicate checks meaningful. Both paths record names
 * through AddToList, which resets each certificate after reading it.
 */
using static Galrivan.RWCybleTool.Utils.Logger;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;

namespace Galrivan.RWCybleTool.Manager.Utils.Security.Helper
{
	internal class WindowsCertifitates
	{
		private readonly List<string> certificates = new List<string>();

		internal IEnumerable<string> LoadCertificates()
		{
			Log(Level.TRACE, "LoadCertificates -> Clear");
			// Clearing first keeps repeated loads from duplicating names.
			certificates.Clear();
			X509Store store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
			try
			{
				store.Open(OpenFlags.ReadOnly);
				LoadCertificate(store.Certificates);
			}
			finally
			{
				Log(Level.TRACE, "LoadCertificates ----------------------------------------------------------");
				store.Close();
				Log(Level.TRACE, "LoadCertificates -> End");
			}
			// The returned view wraps the live list, so names added later through Add appear in
			// it.
			return certificates.AsReadOnly();
		}

		private void LoadCertificate(X509Certificate2Collection list)
		{
			foreach (X509Certificate2 cert in list)
			{
				var name = AddToList(cert);
				Log(Level.TRACE, "LoadCertificates ----------------------------------------------------------");
				Log(Level.TRACE, $"LoadCertificates -> Cert : [{name}] - {cert}");
			}
		}

		internal string AddToList(X509Certificate2 cert)
		{
			var name = Name(cert);
			certificates.Add(name);
			// Reset releases the certificate's resources, since only its name is kept.
			cert.Reset();
			return name;
		}

		private string Name(X509Certificate2 cert)
		{
			// A null or empty friendly name falls back to the subject.
			if (!string.IsNullOrEmpty(cert.FriendlyName))
				return cert.FriendlyName;
			return cert.Subject;
		}

		internal void Add(X509Certificate2 cert)
		{
			var name = Name(cert);
			// Duplicates are judged by display name only, so a different certificate sharing a
			// cached name is not stored.
			if (certificates.Contains(name))
			{
				cert.Reset();
				return;
			}
			X509Store store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
			try
			{
				store.Open(OpenFlags.ReadWrite);
				store.Add(cert);
				AddToList(cert);
			}
			finally
			{
				store.Close();
			}
		}

		private static void Log(Level level, string msg)
		{
			// Without a logger instance, messages are dropped.
			if (Instance == null)
				return;
			Instance.Log(Module.SECURITY, level, "Cryptography : " + msg);
		}
	}
}
