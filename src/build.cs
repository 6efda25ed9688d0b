using UnityEngine;

public static class Build {

	public static string version = Application.version;
	public static string build ="180";
	public static string copyright = "(c) 2011-2018 SolmeVia.com";
	public static string kernel = Application.unityVersion;

	public static int GetBuild() {
		// int.Parse throws if build is not a plain integer.
		return int.Parse (Build.build);
	}

	public static string GetVersion() {
		return Build.version+" - "+Build.build+" ("+Build.kernel+")";
	}

	public static string GetVersionFull() {
		return Build.GetVersion () + "\r\n" +Build.copyright;
	}

}
