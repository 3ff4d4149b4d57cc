// Stand-in for the maker's BluDev.Updater library, which no registry serves: only the members Do calls.
using System;
using System.Net;

namespace BluDev.Updater
{
	/// <summary>
	/// Compares the version document on the web with the running build.
	/// </summary>
	public abstract class ProgramUpdaterBase
	{
		/// <summary>
		/// A version such as "1.0.0.2a": ordered by its four numbers, then its letter.
		/// </summary>
		public class Version : IComparable<Version>
		{
			readonly int[] numbers;
			readonly char letter;

			public Version(int major, int minor, int build, int revision, char letter) {
				numbers = new[] { major, minor, build, revision };
				this.letter = letter;
			}

			public static Version Parse(string text) {
				string[] parts = text.Trim().Split('.');
				string last = parts[3].TrimEnd(), digits = last.TrimEnd("abcdefghijklmnopqrstuvwxyz".ToCharArray());
				return new Version(int.Parse(parts[0]), int.Parse(parts[1]), int.Parse(parts[2]), int.Parse(digits),
				                   digits.Length < last.Length ? last[digits.Length] : '\0');
			}

			public int CompareTo(Version other) {
				for (int i = 0; i < numbers.Length; i++)
					if (numbers[i] != other.numbers[i]) return numbers[i].CompareTo(other.numbers[i]);
				return letter.CompareTo(other.letter);
			}
		}

		protected abstract string GetVersionDocumentUrl();
		protected abstract Version GetCurrentVersion();
		protected abstract void OnUpdateAvailable();
		protected abstract void OnProgramUpToDate();

		/// <summary>
		/// Downloads the version document and reports the result; a failed download or an
		/// unreadable document reports nothing.
		/// </summary>
		public void CheckForUpdates() {
			Version newest;
			try {
				using (var client = new WebClient())
					newest = Version.Parse(client.DownloadString(GetVersionDocumentUrl()));
			} catch (Exception) {
				return;
			}
			if (newest.CompareTo(GetCurrentVersion()) > 0) OnUpdateAvailable();
			else OnProgramUpToDate();
		}
	}
}
