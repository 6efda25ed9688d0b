/*
 * Holds one account's company, user and password, read from a JSON object.
 */
using SimpleJSON;

public class Credentials  {
	public string company;
	public string user;
	public string password;

  public bool isAdmin;

  public Credentials() {}

	public void FromJSON(string jsonText) {
		var node = JSON.Parse (jsonText);
		company = node ["Company"];
		user = node ["User"];
		password = node ["Password"];
    string admin = node ["isAdmin"];
    // Any other value leaves isAdmin as it was.
    if (admin == "1")
      isAdmin = true;
	}
}
