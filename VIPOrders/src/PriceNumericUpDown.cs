using System.Windows.Forms;

namespace VIPOrders
{
	/// <summary>The order price box: DecimalValue is the typed text as a number, before the box takes it as its Value.</summary>
	public class PriceNumericUpDown : NumericUpDown
	{
		public decimal DecimalValue
		{
			get
			{
				decimal value;
				return decimal.TryParse(Text, out value) ? value : Value;
			}
		}
	}
}
