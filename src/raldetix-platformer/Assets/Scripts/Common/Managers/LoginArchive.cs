/*
 * Records one login attempt. The constructor stamps the UTC time and the request's inputs, and the
 * caller fills in the outcome fields (types, result, response time, server response) once the
 * answer arrives. ToString flattens the record into one line, with the response's summary on a new
 * line when a response is set.
 */
using System;

/// <summary>
/// Record of one login attempt and what the server answered.
/// </summary>
public class LoginArchive
{
	public DateTime Time;
	public string UserName;
	public string Platform;
	public bool Register;
	public string Migrate;
	public string ServiceID;

	public LoginType RequestType;
	public LoginType ActualType;
	public string Result;
	public string ResultDetails;
	public float ResponseTime;
	public LoginDetails Response;

	public LoginArchive(string username, string platform, bool register, string migrate, string serviceID)
	{
		Time = DateTime.UtcNow;
		UserName = username;
		Platform = platform;
		Register = register;
		Migrate = migrate;
		ServiceID = serviceID;
	}

	public override string ToString()
	{
		return Time.ToString("u") + " - " + RequestType + " (user: " + UserName + ", register: " + Register + ", service: " + ServiceID + ") -> "
			+ Result + " as " + ActualType + " in " + ResponseTime + "s: " + ResultDetails
			+ (Response != null ? "\n" + Response.StringSummary() : string.Empty);
	}
}
