/*
 * Keeps one static string table keyed by message identifiers and fills it with German or English
 * text chosen from the device's system language. Init empties the table and refills it through
 * CreateLanguageDictionaries, and Get reads from it. Init therefore has to run before lookups
 * return real text; until then every Get returns its default wrapped in stars. GetHelpFileName
 * picks a help suffix from the same system language without touching the table.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Every member shown is static, so the table and lookups are used without an instance of this
/// MonoBehaviour.
/// </summary>
public class LNG : MonoBehaviour {			
	/// <summary>
	/// Shared by every caller; its content is whatever the most recent Init put there.
	/// </summary>
	public static Dictionary<string, string> LanguageText = new Dictionary<string, string>();		
	public static void Init()
	{
		// Clearing first is what lets Init run more than once. Dictionary.Add throws
		// ArgumentException on an existing key, so a second fill without the clear would fail at
		// the first entry. LocalizeUI.Awake and the MenuTree constructor each call Init.
		LanguageText.Clear ();		
		// Application.systemLanguage is an enum, and ToString gives the member name:
		// SystemLanguage.German becomes "German", then "german", the exact string the switch in
		// CreateLanguageDictionaries matches. Every other language, English included, reaches that
		// switch's default branch.
		CreateLanguageDictionaries (Application.systemLanguage.ToString ().ToLower ());		
	}

	public static string GetHelpFileName()
	{
		string helpFileName;
		
		// Uses the same lowered enum name as Init but never reads LanguageText, so it gives the
		// same answer before or after Init.
		switch (Application.systemLanguage.ToString ().ToLower ())
		{
		case "german":			
			helpFileName = "de";
			break;
		default:
			// Every language except German returns string.Empty here.
			helpFileName = string.Empty;
			break;
		}

		return helpFileName;
	}

	// Without a default the key itself is starred, as in "***MNU_X***".
	public static string Get(string sKey) { return Get(sKey, sKey); }

	/// <summary>
	/// Lookup with an explicit fallback. After Init on a German system, Get("GUI_BACK","Back")
	/// returns "Zurück" from the table, while Get("NO_SUCH","Hello") returns "***Hello***", so a
	/// missing key shows up as starred text.
	/// </summary>
	public static string Get(string sKey, string sDefaultText)
	{	
		// An empty table only logs and does not return early. The lookup still runs, so before
		// Init every call yields the starred default.
		if (LNG.LanguageText.Count==0) 
		{
			Debug.Log("No entries in hash table!");

		}

		try
		{	
			string sNewText="";
			// The indexer below runs only after ContainsKey has found the key, so it cannot throw
			// KeyNotFoundException.
			if (LNG.LanguageText.ContainsKey(sKey))
				sNewText = LNG.LanguageText[sKey];
			else
				sNewText = "***"+sDefaultText+"***";
			
			return sNewText;
		}
		catch
		{
			// A merely missing key never gets here. This branch is reached by an exception,
			// chiefly a null sKey, for which ContainsKey throws ArgumentNullException. The default
			// then comes back without stars, so Get(null, "x") yields "x" and the one-argument
			// Get(null) yields null.
			Debug.Log ("Key = "+sKey + " is not found.");
			return sDefaultText;
		}
	}

	/// <summary>
	/// Adds one language's entries without clearing the table first. Calling it directly on a
	/// filled table throws ArgumentException at the first duplicate key, so go through Init. Both
	/// branches add the same set of keys, so any key found in one language is also found in the
	/// other. A key added to only one branch returns the starred default in the other language.
	/// </summary>
	public static void CreateLanguageDictionaries(string sLanguage)
	{
		// Matching is exact: "German" with a capital or "de" falls to the English branch, and a
		// null sLanguage does as well.
		switch (sLanguage)
		{
		case "german":
			// Each key may appear only once per branch. A repeated Add throws out of Init, and the
			// entries added before it stay in the table, leaving it partly filled.
			LanguageText.Add("MNU_ERROR_CAPTION","Fehler");
			LanguageText.Add("MNU_NO_DATA","Es wurden weder Online- noch Offline-Daten gefunden!\nBitte überprüfen Sie Ihre Internetverbindung und starten das Programm erneut!");
			LanguageText.Add("MNU_OK","OK");			
			LanguageText.Add("MNU_ONLINE","Internet");
			LanguageText.Add("MNU_OFFLINE","Lokal");
			LanguageText.Add("MNU_VIEW","Anzeigen");
			LanguageText.Add("MNU_DOWNLOAD","Download");
			LanguageText.Add("MNU_REMOVE","Entfernen");
			LanguageText.Add("MNU_LOGIN","Anmelden");
			LanguageText.Add("MNU_CONFIG","Optionen");
			LanguageText.Add("MNU_UPLOAD","Upload");
			LanguageText.Add("MNU_EXIT","Beenden");
			LanguageText.Add("MNU_HOME","Start");
			LanguageText.Add("MNU_BACK","Zurück");
			LanguageText.Add("MNU_NO_ONLINE_DATA","Es wurden keine Onlinedaten gefunden. Prüfen Sie Ihre Internetverbindung und Ihre aktuellen Anmeldedaten!");
			LanguageText.Add("MNU_CREDENTIALS","Die aktuellen Anmeldedaten konnten nicht verifiziert werden!");
			LanguageText.Add("MNU_COMPANY","Katalog:");
			LanguageText.Add("MNU_USER","Benutzer:");
			LanguageText.Add("MNU_PASSWORD","Passwort:");
			LanguageText.Add("MNU_SERVER","Server:");	
			LanguageText.Add("MNU_DEMO","Demo");
			// Entries with {0} and {1} are composite-format templates. Get returns them with the
			// braces intact, so whoever shows the text must fill both slots, the new version first
			// and the installed version second.
			LanguageText.Add("MNU_UPDATE_AVAIL","Es gibt ein Update für diese Anwendung!\nNeue Version: {0}\nInstallierte Version: {1}");
			LanguageText.Add("MNU_LOCAL_DELETE","Modell {0} wurde entfernt!");
			LanguageText.Add("MNU_ONLINE_DELETE","Modell wurde vom Server entfernt!");
			LanguageText.Add("MNU_LOCAL_DELETE_SWITCH","Letztes Offline-Modell {0} wurde entfernt! Wechsle zu Online-Daten.");
			LanguageText.Add("MNU_DOWNLOAD_COMPLETE","Download wurde erfolgreich abgeschlossen!");
			LanguageText.Add("MNU_UPLOAD_COMPLETE","Der Upload wurde erfolgreich abgeschlossen!");
			LanguageText.Add("MNU_DEMO_LIMIT","Die LT-Version erlaubt maximal {0} lokale Modelle!");
			LanguageText.Add("MNU_QUALITY","Shader:");
			LanguageText.Add("MNU_QUALITY_PROMPT","Bitte wählen Sie das gewünschte Shading-Model");
			LanguageText.Add("MNU_FPS","FPS anzeigen:");
			LanguageText.Add("MNU_SOUND","Tastentöne:");
			LanguageText.Add("MNU_YES","Ja");
			LanguageText.Add("MNU_NO","Nein");
			LanguageText.Add("MNU_QUALITY2","Einfach");
			LanguageText.Add("MNU_QUALITY3","Physical Based");
			LanguageText.Add("MNU_QUALITY1","Simuliert");
			LanguageText.Add("MNU_BG","Hintergrund:");
			LanguageText.Add("MNU_BG_BLUE","Blau");
			LanguageText.Add("MNU_BG_BLACK","Schwarz");
			LanguageText.Add("MNU_LOGIN_ERROR", "Ungültige Anmeldedaten - korrigieren Sie die Eingabe oder verwenden den Demo-Zugang!");
			LanguageText.Add("MNU_LOGIN_SERVER_ERROR", "Ungültiger Server!");

			LanguageText.Add("ERR_LOAD1","Ladefehler (assetBundle==null)");
			LanguageText.Add("ERR_LOAD2","Ladefehler");

			LanguageText.Add("GUI_ROOT","Hauptmodell");
			LanguageText.Add("GUI_PARENT","Übergeordnet");
			// One slot; formatting this with 3 gives "Details (3)".
			LanguageText.Add("GUI_CHILD","Details ({0})");
			LanguageText.Add("GUI_BROWSE","Modelbaum");
			LanguageText.Add("GUI_ADD","Objekt in den Warenkorb legen ({0})");
			LanguageText.Add("GUI_RENDERMODE","Rendermodus Opak/Transparent");
			LanguageText.Add("GUI_SELECTMODE","Rendermouds Hervorheben (grün)");			
			LanguageText.Add("GUI_RESETCAM","Alles zeigen");			
			// Two slots: formatting with 1920 and 1080 gives "Vollbild-Modus (1920x1080)".
			LanguageText.Add("GUI_FULLSCREEN","Vollbild-Modus ({0}x{1})");
			LanguageText.Add("GUI_WINDOW","Fenster-Modus");	
			LanguageText.Add("GUI_FONT","Schriftgröße");
			LanguageText.Add("GUI_BASKET","Warenkorb zeigen ({0} Objekte)");
			LanguageText.Add("GUI_BASKET_EMPTY","Der Warenkorb ist leer");
			LanguageText.Add("GUI_LIST","Liste zeigen/verbergen");
			LanguageText.Add("GUI_FOCUS","Auf Objekt zentrieren");
			LanguageText.Add("GUI_AR","Live-Kamera (AR)");
			LanguageText.Add("GUI_HELP","Online-Hilfe");
			LanguageText.Add("GUI_MENU","Hauptmenü ");
			LanguageText.Add("GUI_MENU_BTN","<<< Menü ");	
			LanguageText.Add("GUI_ATTACHMENT","Verfügbare Dokumente");
			LanguageText.Add("GUI_ADDED_TO_BASKET","{0} wurde in den Warenkorb gelegt!");	
			LanguageText.Add("GUI_OPTION","Optionen");
			LanguageText.Add("GUI_SSAO_ON","Bildeffekt aktivieren");
			LanguageText.Add("GUI_SSAO_OFF","Bildeffekt deaktivieren");


			LanguageText.Add("BASKET_CNT","Anzahl");
			LanguageText.Add("BASKET_NUM","Bestellnummer");
			LanguageText.Add("BASKET_DESC","Beschreibung");
			LanguageText.Add("BASKET_VOL","Dimension");
			LanguageText.Add("BASKET_WGT","Gewicht");
			LanguageText.Add("BASKET_MAIL","Warenkorb senden an");
			LanguageText.Add("BASKET_MAIL_CC","Bitte geben Sie Ihre Mailadresse ein und bestätigen diese Bestellung:");
			LanguageText.Add("BASKET_CONFIRM","Hiermit bestätige ich die Vollständigkeit und Richtigkeit dieser Bestellung!");
			LanguageText.Add("BASKET_ORDER_SEND","Ihre Bestellung wurde gesendet!");
			LanguageText.Add("BASKET_MAIL_SEND","Mail wurde am {0} verschickt!");
			LanguageText.Add("BASKET_DELETE_ITEM","Wollen Sie diesen Artikel wirklich löschen?");
			LanguageText.Add("BASKET_DELETE","Löschen");
			LanguageText.Add("BASKET_EMPTY","Wollen Sie den Warenkorb wirklich komplett löschen?");
			LanguageText.Add("BASKET_DLG","Bestätigen");
			LanguageText.Add("BASKET_ACTION","Aktion");
			LanguageText.Add("BASKET_ORDER","Bestellen");

			// This entry has no slot and ends in a space, so any resolution text has to follow it
			// by concatenation rather than through a format argument.
			LanguageText.Add("RESOLUTION_CHANGED","Bildschirmauflösung wurde geändert: ");

			LanguageText.Add("GUI_UPDATE","Aktualisieren");
			LanguageText.Add("GUI_BACK","Zurück");
			LanguageText.Add("GUI_CANCEL","Abbrechen");
			LanguageText.Add("GUI_SHOW","Anzeigen");

			LanguageText.Add("DS_WWW","Internet");
			LanguageText.Add("DS_FILE","HD/SD");
			LanguageText.Add("DS_CACHE","Cache");

			LanguageText.Add("PB_DATA","Daten");
			LanguageText.Add("PB_SCENE","Szene");
			LanguageText.Add("PB_ATTACHMENT","Anhänge");

			LanguageText.Add("AR_FOCUS_LOST","Marker konnte nicht gefunden werden!");
			LanguageText.Add("PATENTS","Geschützt durch eines oder mehrere der folgende Patente:\n\tCH 706 063, CH706 066, DE102013001630\nund andere erteilte und anhängige Patente.");
			LanguageText.Add("ANDROID_CLEAN_UP","Speicheroptimierung");
			LanguageText.Add("ANDROID_WAIT", "Bitte warten...");
			LanguageText.Add("ANDROID_AR", "Augmented reality (experimentell)");

			// The key keeps its mixed case, and lookups compare case-sensitively, so
			// Get("CONFIRM_CAPTION") would miss and return "***CONFIRM_CAPTION***".
			LanguageText.Add("CONFIRM_Caption", "Bestätigen");
			LanguageText.Add("MSG_DELETE", "Wollen Sie dieses Modell wirklich entfernen?");
			LanguageText.Add("MSG_DELETE_ONLINE", "Wollen Sie dieses Modell wirklich vom Server entfernen?");
			LanguageText.Add("MSG_DELETE_LOCAL", "Wollen Sie dieses lokale Modell wirklich entfernen?");
			LanguageText.Add("MSG_CONFIRM_UPLOAD", "Wollen Sie dieses lokale Modell wirklich auf den Server hochladen?");
			LanguageText.Add("MSG_INPUT_PROMPT", "Text eingeben...");
			LanguageText.Add("MSG_HINT", "Hinweis");

			LanguageText.Add("RENDERMODE_0", "Solide");
			LanguageText.Add("RENDERMODE_1", "Transparent");

			break;
		// The English text serves every system language other than German and any unexpected
		// argument.
		default:
			LanguageText.Add("MNU_ERROR_CAPTION","Error");
			LanguageText.Add("MNU_NO_DATA","Failed to load offline and online data!\nPlease check your internet connection and restart the application!");
			LanguageText.Add("MNU_OK","OK");			
			LanguageText.Add("MNU_ONLINE","Internet");
			LanguageText.Add("MNU_OFFLINE","Local");
			LanguageText.Add("MNU_VIEW","View");
			LanguageText.Add("MNU_DOWNLOAD","Download");
			LanguageText.Add("MNU_REMOVE","Remove");
			LanguageText.Add("MNU_CONFIG","Options");
			LanguageText.Add("MNU_UPLOAD","Upload");
			LanguageText.Add("MNU_EXIT","Exit");
			LanguageText.Add("MNU_HOME","Home");
			LanguageText.Add("MNU_BACK","Back");
			LanguageText.Add("MNU_NO_ONLINE_DATA","No online data available. Please check your online connection and the current credentials!");
			LanguageText.Add("MNU_CREDENTIALS","The current credentials are not valid!");
			LanguageText.Add("MNU_LOGIN","Login");
			LanguageText.Add("MNU_COMPANY","Catalog:");
			LanguageText.Add("MNU_USER","User:");
			LanguageText.Add("MNU_PASSWORD","Password:");
			LanguageText.Add("MNU_SERVER","Server:");	
			LanguageText.Add("MNU_DEMO","Demo");

			// The same two slots as the German entry, in the same order, so one formatting call
			// fits both languages.
			LanguageText.Add("MNU_UPDATE_AVAIL","There is a never app version available!\nNew version: {0}\nInstalled version: {1}");
			LanguageText.Add("MNU_LOCAL_DELETE","Model {0} has been removed!");
			LanguageText.Add("MNU_LOCAL_DELETE_SWITCH","Last local model {0} has been removed! Changing view to online.");
			LanguageText.Add("MNU_ONLINE_DELETE","Successfully removed model from server!");
			LanguageText.Add("MNU_DOWNLOAD_COMPLETE","Download complete!");
			LanguageText.Add("MNU_UPLOAD_COMPLETE","Upload complete!");
			LanguageText.Add("MNU_DEMO_LIMIT","The LT version only allows {0} local models!");
			LanguageText.Add("MNU_QUALITY","Shader:");
			LanguageText.Add("MNU_QUALITY_PROMPT","Please choose a shading model");
			LanguageText.Add("MNU_FPS","Show FPS:");
			LanguageText.Add("MNU_SOUND","Click sounds:");
			LanguageText.Add("MNU_YES","Yes");
			LanguageText.Add("MNU_NO","No");
			LanguageText.Add("MNU_QUALITY2","Simple");
			LanguageText.Add("MNU_QUALITY3","Physical Based");
			LanguageText.Add("MNU_QUALITY1","Simulate");
			LanguageText.Add("MNU_BG","Background:");
			LanguageText.Add("MNU_BG_BLUE","Blue");
			LanguageText.Add("MNU_BG_BLACK","Black");
			LanguageText.Add("MNU_LOGIN_ERROR", "Wrong credentials - please verify your input or use the demo account!");
			LanguageText.Add("MNU_LOGIN_SERVER_ERROR", "Invalid server!");

			LanguageText.Add("ERR_LOAD1","Couldnt load resource (assetBundle==null)");
			LanguageText.Add("ERR_LOAD2","Couldnt load resource");

			LanguageText.Add("GUI_ROOT","Show entire model");
			LanguageText.Add("GUI_PARENT","Show parent");
			LanguageText.Add("GUI_CHILD","Show details ({0})");
			LanguageText.Add("GUI_BROWSE","Model tree");
			LanguageText.Add("GUI_ADD","Add item to shopping cart ({0})");
			LanguageText.Add("GUI_RENDERMODE","Change selection mode to opaque/transparent");
			LanguageText.Add("GUI_SELECTMODE","Change selection mode to highlight (green)");			
			LanguageText.Add("GUI_RESETCAM","Zoom all");
			LanguageText.Add("GUI_FULLSCREEN","Fullscreen mode ({0}x{1})");
			LanguageText.Add("GUI_WINDOW","Window mode");
			LanguageText.Add("GUI_FONT","Change font size");
			LanguageText.Add("GUI_BASKET","Show shopping cart ({0} items)");
			LanguageText.Add("GUI_BASKET_EMPTY","Your shopping cart is empty");
			LanguageText.Add("GUI_LIST","Show/hide list");
			LanguageText.Add("GUI_FOCUS","Zoom selected assembly/part");
			LanguageText.Add("GUI_AR","Live camera (AR)");
			LanguageText.Add("GUI_HELP","Show online help");
			LanguageText.Add("GUI_MENU","Main menu ");
			LanguageText.Add("GUI_MENU_BTN","<<< Menu ");		
			LanguageText.Add("GUI_ATTACHMENT","Available documents");
			LanguageText.Add("GUI_ADDED_TO_BASKET","{0} added to shopping cart!");
			LanguageText.Add("GUI_OPTION","Options");
			LanguageText.Add("GUI_SSAO_ON","Enable image effect");
			LanguageText.Add("GUI_SSAO_OFF","Disable image effect");
			// Placed among the GUI entries here but after the BASKET block in German. Order within
			// a branch does not matter because the table is keyed; only uniqueness does.
			LanguageText.Add("RESOLUTION_CHANGED","Screen resolution changed to ");

			LanguageText.Add("BASKET_CNT","Count");
			LanguageText.Add("BASKET_NUM","Order Number");
			LanguageText.Add("BASKET_DESC","Description");
			LanguageText.Add("BASKET_VOL","Dimension");
			LanguageText.Add("BASKET_WGT","Weight");
			LanguageText.Add("BASKET_MAIL","Mail shopping cart to");
			LanguageText.Add("BASKET_MAIL_CC","Please enter your mail address and confirm this order:");
			LanguageText.Add("BASKET_CONFIRM","I hereby affirm the accuracy and completeness of this order!");
			LanguageText.Add("BASKET_ORDER_SEND","Your order has been sen!");
			LanguageText.Add("BASKET_MAIL_SEND","Send mail to {0}!");
			LanguageText.Add("BASKET_DELETE_ITEM","Do you want to remove this article?");
			LanguageText.Add("BASKET_DELETE","Delete");
			LanguageText.Add("BASKET_EMPTY","Do you want to empty the entire shopping cart?");
			LanguageText.Add("BASKET_DLG","Confirmation");
			LanguageText.Add("BASKET_ACTION","Action");
			LanguageText.Add("BASKET_ORDER","Order");

			LanguageText.Add("GUI_UPDATE","Update");
			LanguageText.Add("GUI_BACK","Back");
			LanguageText.Add("GUI_CANCEL","Cancel");
			LanguageText.Add("GUI_SHOW","Show");

			LanguageText.Add("DS_WWW","Internet");
			LanguageText.Add("DS_FILE","HD/SD");
			LanguageText.Add("DS_CACHE","Cache");

			LanguageText.Add("PB_DATA","data");
			LanguageText.Add("PB_SCENE","scene");
			LanguageText.Add("PB_ATTACHMENT","attachments");	
			LanguageText.Add("PATENTS","Protected by one or more of the following patents:\n\tCH 706 063, CH706 066, DE102013001630\nOther patents pending.");
			LanguageText.Add("AR_FOCUS_LOST","Image target not found!");
			LanguageText.Add("ANDROID_CLEAN_UP","Clean up");
			LanguageText.Add("ANDROID_WAIT", "Please wait...");
			LanguageText.Add("ANDROID_AR", "Augmented reality (experimental)");

			LanguageText.Add("CONFIRM_Caption", "Confirmation");
			LanguageText.Add("MSG_DELETE", "Are you sure you want to remove this model?");
			LanguageText.Add("MSG_DELETE_ONLINE", "Are you sure you want to remove this model from the server?");
			LanguageText.Add("MSG_DELETE_LOCAL", "Are you sure you want to delete the downloaded model?");
			LanguageText.Add("MSG_CONFIRM_UPLOAD", "Are you sure you want to upload this model to the server?");
			LanguageText.Add("MSG_INPUT_PROMPT", "Enter text...");
			LanguageText.Add("MSG_HINT", "Hint");

			// The numbered pair lets a caller build the key from a mode index: "RENDERMODE_" + 1
			// gives "Transparent", while an index of 2 has no entry and gets the starred default.
			LanguageText.Add("RENDERMODE_0", "Solid");
			LanguageText.Add("RENDERMODE_1", "Transparent");
			break;
		}

	}
}
