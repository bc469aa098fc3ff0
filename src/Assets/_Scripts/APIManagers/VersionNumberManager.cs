/*
 * Reports the build's version and compares it with a version fetched over HTTP. GetVersionString
 * reads a bundled text resource and caches it. LoadRemoteVersion starts a coroutine that downloads
 * the latest-version response, extracts the version text, sets the newer-major and newer-minor
 * flags, and then dispatches RemoteVersionLoaded. Callers should therefore read GetRemoteVersion
 * and the flags only after that event.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;

public class VersionNumberManager : Singleton<VersionNumberManager>
{
	// Where the latest version is asked for; a run may point it at another server.
	public string RemoteVersionUrl = "https://itch.io/api/1/x/wharf/latest?target=allador/clonedroneinthedangerzone&channel_name=osx-universal";

	string _versionString;
	string _remoteVersionString;

	bool _hasNewerMajorVersion;
	bool _hasNewerMinorVersion;

	public string GetVersionString()
	{
		if (_versionString == null)
		{
			_versionString = LoadVersionStringFromFile();
		}
		return _versionString;
	}

	public string GetRemoteVersion()
	{
		return _remoteVersionString;
	}

	public static string LoadVersionStringFromFile()
	{
		TextAsset f = (TextAsset)Resources.Load("version");
		return f.text;
	}

	public void LoadRemoteVersion()
	{
		StartCoroutine(sendWWWRequestForRemoteVersion());
	}

	IEnumerator sendWWWRequestForRemoteVersion()
	{
		WWW www = new WWW(RemoteVersionUrl);
		yield return www;

		string responseText = www.text;
		if (!string.IsNullOrEmpty(responseText))
		{
			string latestResponse = "{\"latest\":\"";
			if (responseText.Contains(latestResponse))
			{
				// Takes the text after the prefix, minus the last two characters. For a response
				// such as {"latest":"1.2.3"}, which has 18 characters, this is Substring(11, 5)
				// and gives 1.2.3.
				_remoteVersionString = responseText.Substring(latestResponse.Length, responseText.Length - latestResponse.Length - 2);
				parseRemoteVersion();
			}
		}

		// Dispatched whether or not a version was found, so GetRemoteVersion may still return null
		// or an earlier value.
		Singleton<GlobalEventManager>.Instance.Dispatch("RemoteVersionLoaded");

	}

	public bool HasNewerMajorVersion()
	{
		return _hasNewerMajorVersion;
	}

	public bool HasNewerMinorVersion()
	{
		return _hasNewerMinorVersion;
	}

	void parseRemoteVersion()
	{
		_hasNewerMajorVersion = false;
		_hasNewerMinorVersion = false;

		if (string.IsNullOrEmpty(_remoteVersionString))
		{
			return;
		}

		// example version string: 1.2.3
		string[] currentTokens = GetVersionString().Split(".".ToCharArray());
		string[] remoteTokens = _remoteVersionString.Split(".".ToCharArray());

		// make sure they are the same length
		if (currentTokens.Length <= 1 || currentTokens.Length != remoteTokens.Length)
		{
			// different version scheme
			return;
		}

		for (int i = 0; i < currentTokens.Length; i++)
		{
			int currentValue, remoteValue;
			if (int.TryParse(currentTokens[i], out currentValue) && int.TryParse(remoteTokens[i], out remoteValue))
			{
				if (currentValue < remoteValue)
				{
					// Tokens 0 and 1 count as major. For 1.2.3 against 1.3.0 the major flag is set
					// at i = 1 and the loop stops; for 1.2.3 against 1.2.5 only the minor flag is
					// set, at i = 2.
					if (i <= 1)
					{
						_hasNewerMajorVersion = true;
						return;
					}
					else
					{
						_hasNewerMinorVersion = true;
					}
				}
				else if (currentValue > remoteValue)
				{
					// our version is newer; ignore
					return;
				}
			}
		}

	}
}
