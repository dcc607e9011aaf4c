/*
 * Defines two menu models. cls_Menu keeps each item field as a string behind a property and is
 * filled once through its constructor. MenuInfo is the SQLite table row that GetMenu inserts,
 * keyed by skuid, with numeric fields stored as integers and a ToString that lists every column.
 */
using System;
using SQLite;
namespace Ixtetra
{
	public class cls_Menu
	{
		/// <summary>
		/// The arguments map one to one, in order, to the backing fields, with no parsing or
		/// validation.
		/// </summary>
		public cls_Menu (String skuid, String operatorName,  String countryid,  String categoryid, String position, String frameid, String prefix, String length, String phonemask, String availableamounts, String reversionallowed)
		{
			_skuid = skuid;
			_operatorName = operatorName;
			_countryid = countryid;
			_categoryid = categoryid;
			_position = position;
			_frameid = frameid;
			_prefix = prefix;
			_length = length;
			_phonemask = phonemask;
			_availableamounts = availableamounts;
			_reversionallowed = reversionallowed;


		}

		/// <summary>
		/// A field without an access modifier is private by default in C#, like the fields below.
		/// </summary>
		String _skuid;
		public string Skuid {
			get { return _skuid; }
			set { _skuid = value; }
		}

		private string _operatorName;
		public string OperatorName {
			get { return _operatorName; }
			set { _operatorName = value; }
		}

		private string _countryid;
		public string Countryid {
			get { return _countryid; }
			set { _countryid = value; }
		}

		private string _categoryid;
		public string Categoryid {
			get { return _categoryid; }
			set { _categoryid = value; }
		}

		private string _position;
		public string Position {
			get { return _position; }
			set { _position = value; }
		}

		private string _frameid;
		public string Frameid {
			get { return _frameid; }
			set { _frameid = value; }
		}

		private string _prefix;
		public string Prefix {
			get { return _prefix; }
			set { _prefix = value; }
		}

		private string _length;
		public string Length {
			get { return _length; }
			set { _length = value; }
		}

		private string _phonemask;
		public string Phonemask {
			get { return _phonemask; }
			set { _phonemask = value; }
		}

		private string _availableamounts;
		public string Availableamounts {
			get { return _availableamounts; }
			set { _availableamounts = value; }
		}

		private string _reversionallowed;
		public string Reversionallowed {
			get { return _reversionallowed; }
			set { _reversionallowed = value; }
		}
	}

	public class MenuInfo
	{
		/// <summary>
		/// skuid is the table's primary key, so each product number occupies one row.
		/// </summary>
		[PrimaryKey]
		public int skuid { get; set; }
		public string operatorName { get; set; }
		public int countryid { get; set; }
		public int categoryid { get; set; }
		public int position { get; set; }
		public int frameid { get; set; }
		/// <summary>
		/// The column order here differs from Item and from the constructor, but the property names
		/// match Item, so GetMenu copies the values by name.
		/// </summary>
		public int length { get; set; }
		public string prefix { get; set; }
		public string phonemask { get; set; }
		public string availableamounts { get; set; }
		public int reversionallowed { get; set; }

		/// <summary>
		/// Example output starts with "[MenuInfo: skuid=42,operatorName=" and lists length before
		/// prefix, following the order of the arguments.
		/// </summary>
		public override string ToString ()
		{
			return string.Format ("[MenuInfo: skuid={0},operatorName={1}, countryid={2}, categoryid={3}, position={4},frameid={5}, length={6},prefix={7} ,phonemask={8},availableamounts={9}, reversionallowed={10}]", skuid, operatorName, countryid, categoryid, position, frameid, length, prefix, phonemask, availableamounts, reversionallowed);
		}
	}
}
