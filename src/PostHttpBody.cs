/*
 * Plain mutable record of five integer header fields and one string message.
 */
using System;

public class PostHttpBody
{
	public int Type;

	public int version;

	public int cmd_id;

	public int user_id;

	public int reversed;

	public string Message;
}
