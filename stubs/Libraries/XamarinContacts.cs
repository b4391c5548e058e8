// Stand-in for Xamarin.Mobile's Xamarin.Contacts: the device's address book, read from the JSON file
// named by env HOTSPOT_CONTACTS_FILE (default contacts.json in the data folder; a missing file is an
// empty address book). The file's shape:
// [{"firstName":"Ann","lastName":"Lee","displayName":"Ann Lee","phones":[{"number":"415-555-0101","type":"Mobile"}]}]
// (type: Home, HomeFax, Work, WorkFax, Pager, Mobile or Other; displayName defaults to "firstName lastName").
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Android.Content;

namespace Xamarin.Contacts
{
	/// <summary>
	/// Builds contacts from the JSON entries anew on every enumeration, skipping null entries and
	/// phones with no number, and maps a missing or unknown phone type to Other.
	/// </summary>
	public enum PhoneType
	{
		Home,
		HomeFax,
		Work,
		WorkFax,
		Pager,
		Mobile,
		Other
	}

	public class Phone
	{
		public PhoneType Type { get; set; }
		public string Number { get; set; }
	}

	public class Contact
	{
		public string DisplayName { get; set; }
		public IEnumerable<Phone> Phones { get; set; }
	}

	public class AddressBook : IEnumerable<Contact>
	{
		public AddressBook (Context context)
		{
		}

		public bool PreferContactAggregation { get; set; }

		public Task<bool> RequestPermission ()
		{
			// Permission is always granted here, without asking the user.
			return Task.FromResult (true);
		}

		public IEnumerator<Contact> GetEnumerator ()
		{
			return Read ().GetEnumerator ();
		}

		IEnumerator IEnumerable.GetEnumerator ()
		{
			return GetEnumerator ();
		}

		static List<Contact> Read ()
		{
			var path = Environment.GetEnvironmentVariable ("HOTSPOT_CONTACTS_FILE");
			if (string.IsNullOrWhiteSpace (path))
				path = Path.Combine (Hotspot.Libraries.DataFolder.Path, "contacts.json");
			if (!File.Exists (path))
				return new List<Contact> ();
			var entries = JsonSerializer.Deserialize<List<Entry>> (File.ReadAllText (path),
				new JsonSerializerOptions { PropertyNameCaseInsensitive = true }) ?? new List<Entry> ();
			return entries.Where (e => e != null).Select (e => new Contact {
				DisplayName = !string.IsNullOrWhiteSpace (e.DisplayName) ? e.DisplayName
					: string.Join (" ", new [] { e.FirstName, e.LastName }.Where (n => !string.IsNullOrWhiteSpace (n))),
				Phones = (e.Phones ?? new List<PhoneEntry> ()).Where (p => p != null && !string.IsNullOrWhiteSpace (p.Number))
					.Select (p => new Phone { Number = p.Number, Type = ParseType (p.Type) }).ToList ()
			}).ToList ();
		}

		static PhoneType ParseType (string type)
		{
			PhoneType result;
			return Enum.TryParse (type ?? "", true, out result) ? result : PhoneType.Other;
		}

		class Entry
		{
			public string FirstName { get; set; }
			public string LastName { get; set; }
			public string DisplayName { get; set; }
			public List<PhoneEntry> Phones { get; set; }
		}

		class PhoneEntry
		{
			public string Number { get; set; }
			public string Type { get; set; }
		}
	}
}
