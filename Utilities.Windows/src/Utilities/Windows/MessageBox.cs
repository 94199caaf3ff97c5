/*
 * Shows message boxes through Windows Forms and converts the caller's button enum to the Forms
 * enum by member name.
 */
using System;
using Utilities.Interfaces;

namespace Utilities.Windows
{
	class MessageBox : IMessageBox
	{
      public void show(string pText)
      {
         System.Windows.Forms.MessageBox.Show(pText);
      }

      public void show(string pText, string pTitle)
      {
         System.Windows.Forms.MessageBox.Show(pText, pTitle);
      }

      public void show(string pText, string pTitle, MessageBoxButtons pButtons)
      {

         // If a button value's name has no match in the Forms enum, Enum.Parse throws.
         System.Windows.Forms.MessageBoxButtons buttons = (System.Windows.Forms.MessageBoxButtons)Enum.Parse(typeof(System.Windows.Forms.MessageBoxButtons), pButtons.ToString());

         System.Windows.Forms.MessageBox.Show(pText, pTitle, buttons);
      }
	}
}
