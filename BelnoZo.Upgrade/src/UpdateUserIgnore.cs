/*
 * Strips a leading drive prefix such as C:\ from every stored user ignore pattern and saves each
 * changed entry through UserIgnoreFactory, leaving other patterns untouched.
 */
using System;
using System.Collections.Generic;
using BelnoZo.Business;

namespace BelnoZo.Upgrade
{
	//
	// Remove starting drive letter from pattern (will be set while selecting a client folder):
	//
	public class UpdateUserIgnore
	{
		public static void update()
		{
			try 
			{
				List<UserIgnore> list = UserIgnoreFactory.getInstance().GetAll();
				foreach (UserIgnore ignore in list)
				{
					// \w matches any single letter, digit or underscore, so C:\temp\* becomes
					// temp\*; only the one match at the start is removed.
					System.Text.RegularExpressions.Regex driveRegex = new System.Text.RegularExpressions.Regex(@"^\w:\\", 
																		System.Text.RegularExpressions.RegexOptions.IgnoreCase | 
																		System.Text.RegularExpressions.RegexOptions.Compiled);
					if (driveRegex.IsMatch(ignore.Pattern))
					{
						ignore.Pattern = driveRegex.Replace(ignore.Pattern,"",1);
						UserIgnoreFactory.getInstance().Update(ignore);
					}
				}
			} 
			catch(Exception e) 
			{
				throw e;
			}
		}
	}
}
