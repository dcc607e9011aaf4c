/*
 * Pairs a date string with a terminal ID string in one value type.
 */
namespace Ixtetra
{
	public struct S_GetGroupedTransactionList
	{
		public string datei;
		public string terminalid;
	}
}
