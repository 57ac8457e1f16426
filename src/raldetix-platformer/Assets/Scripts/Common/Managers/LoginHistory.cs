using System.Collections.Generic;
using System.Text;

/// <summary>
/// The login attempts of this session, oldest first.
/// </summary>
public class LoginHistory
{
	public List<LoginArchive> History = new List<LoginArchive>();

	public override string ToString()
	{
		StringBuilder sb = new StringBuilder();
		sb.AppendLine("LOGIN HISTORY (" + History.Count + "):");
		for (int i = 0; i < History.Count; i++)
		{
			sb.AppendLine(History[i].ToString());
		}

		return sb.ToString();
	}
}
