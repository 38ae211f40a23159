using System;
using System.Windows.Forms;
using VIPOrders.Common;
using VIPOrders.XML;

namespace VIPOrders.GUI
{
	/// <summary>The form that lists the selected orders and cancels them all.</summary>
	public class frmMultyCancelConfirm : Form
	{
		public frmMultyCancelConfirm(clsConfiguration config, string loginDate, ListViewItem[] selectedItems, string slNos)
		{
		}
	}
}
