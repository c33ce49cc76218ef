/*
 * A data holder with a single public login flag, whose snake_case name matches a JSON key that
 * Newtonsoft.Json can map by name.
 */
using Newtonsoft.Json;

public class LoginInfo
{
	public bool is_logged_in;
}
