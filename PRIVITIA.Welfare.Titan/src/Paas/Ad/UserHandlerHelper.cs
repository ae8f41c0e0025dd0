/*
 * Parses a semicolon-separated text source into UserData records, one per accepted line, and
 * prints each line that is skipped because it is malformed or carries no usable person id to the
 * console.
 */
using System.Collections.Generic;
using System.IO;
using PRIVITIA.Welfare.Titan.Misc.Container;
using System;
using PRIVITIA.Welfare.Common;

namespace PRIVITIA.Welfare.Titan.Paas.Ad
{
   public class UserHandlerHelper
   {
	  public static List<UserData> CreateUserData(TextReader file)
	  {
		 var userDataList = new List<UserData>();
		 string line;
		 while ((line = file.ReadLine()) != null)
		 {
			var personIds = new List<PersonId>();
			var parts = line.Split(';');
			// Fields in order are surname, first name, TSS id, Ssn, HsaId, description and unit;
			// any other field count skips the line, so a semicolon inside a value drops that line.
			if (parts.Length != 7)
			{
			   Console.WriteLine("Skipping line: " + line);
			   continue;
			}
			var ssn = new Ssn(parts[3].Trim());
			var hsaId = new HsaId(parts[4].Trim());
			// An empty id is allowed and left out of PersonIds; a non-empty invalid id skips the
			// whole line.
			if (!ssn.Id().IsNullOrEmpty())
			{
			   if (!ssn.IsValid())
			   {
				  Console.WriteLine("Skipping line: " + line + ". (Cannot parse Ssn.)");
				  continue;
			   }
			   personIds.Add(ssn);
			}
			if (!hsaId.Id().IsNullOrEmpty())
			{
			   if (!hsaId.IsValid())
			   {
				  Console.WriteLine("Skipping line: " + line + ". (Cannot parse HsaId.)");
				  continue;
			   }
			   personIds.Add(hsaId);
			}
			if (personIds.Count == 0)
			{
			   Console.WriteLine("Skipping line: " + line + ". (No persionId found.)");
			   continue;
			}
			var userData = new UserData
			{
			   SurName = parts[0].Trim(),
			   FirstName = parts[1].Trim(),
			   TssId = parts[2].Trim(),
			   Ssn = ssn,
			   HsaId = hsaId,
			   Description = parts[5].Trim(),
			   Unit = parts[6].Trim(),
			   PersonIds = personIds
			};
			userDataList.Add(userData);
		 }
		 return userDataList;
	  }
   }
}
