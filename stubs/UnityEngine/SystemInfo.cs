// Stand-in for Unity's engine: SystemInfo, what the device says about itself.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
	public static class SystemInfo
	{
		static string uniqueIdentifier;

		// A stable id of this machine: the SHA-1 of its machine id (or its name and user where there is none).
		public static string deviceUniqueIdentifier
		{
			get
			{
				if (uniqueIdentifier == null)
				{
					string source = null;
					foreach (string path in new[] { "/etc/machine-id", "/var/lib/dbus/machine-id" })
					{
						if (File.Exists(path))
						{
							source = File.ReadAllText(path).Trim();
							if (source.Length > 0) break;
						}
					}
					if (string.IsNullOrEmpty(source)) source = Environment.MachineName + "/" + Environment.UserName;
					byte[] hash = SHA1.HashData(Encoding.UTF8.GetBytes(source));
					uniqueIdentifier = Convert.ToHexString(hash).ToLowerInvariant();
				}
				return uniqueIdentifier;
			}
		}
	}
}
