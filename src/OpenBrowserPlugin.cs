/*
 * Exposes a static URL-taking method that returns immediately.
 */
using UnityEngine;

public class OpenBrowserPlugin
{
	public static void OpenBrowser(string url)
	{
		return;
	}
}
