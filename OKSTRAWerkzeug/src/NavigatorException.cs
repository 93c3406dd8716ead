/*
 * Exception carrying only a message text, derived from ApplicationException.
 */
using System;

namespace OKSTRAWerkzeug
{
	public class NavigatorException : System.ApplicationException
	{
		public NavigatorException(string m) : base(m)
		{
		}
	}
}
