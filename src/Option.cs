/*
 * Pairs a switch name with whether it needs a value; Controller looks both up by exact name.
 */
namespace DirClean
{
	public class Option
	{
		private readonly bool _valueRequired;
		private readonly string _name = "";

		public Option(string name, bool valueRequired)
		{
			_name = name;
			_valueRequired = valueRequired;
		}

		public string GetName()
		{
			return _name;
		}

		public bool ValueRequired()
		{
			return _valueRequired;
		}
	}
}
