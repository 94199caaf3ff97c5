/*
 * Wraps an ActiveDirectoryContact as a bindable WPF tree node with a parent link, child nodes and
 * two separate selection flags, one for an available-items list and one for a selected-items list.
 * The two-argument constructor builds the whole subtree from the contact's Children, and each
 * child points back to the node being built. Email and Name live in this view model's own fields
 * rather than being read from the wrapped contact.
 */
using System.Collections.Generic;
using Utilities;
using Utilities.Interfaces;
using System.Linq;

namespace BelnoZo.Presentation.WPF
{
    public class ActiveDirectoryContactViewModel : ViewModel, System.ComponentModel.INotifyPropertyChanged
    {   
        private ActiveDirectoryContact _contact;
        private ActiveDirectoryContactViewModel _parent;
        private string _strEmail = "";
        private List<ActiveDirectoryContactViewModel> _children;
        private string _strName = "";


        private bool _isSelectedInAvailableItems = false;
        private bool _isSelectedInSelectedItems = false;

        public ActiveDirectoryContactViewModel() 
        {
            _strEmail = "";
            _strName = "";
            _children = new List<ActiveDirectoryContactViewModel>();
        }

        /// <summary>
        /// pName goes only into the new contact; Name and Email keep their empty initial values and
        /// Parent stays null.
        /// </summary>
        public ActiveDirectoryContactViewModel(string pName) 
        {
            _contact = new ActiveDirectoryContact(pName);
            _children = new List<ActiveDirectoryContactViewModel>();
        }

        public ActiveDirectoryContactViewModel(Utilities.Interfaces.ActiveDirectoryContact pContact, ActiveDirectoryContactViewModel pParent)
        {
            _contact = pContact;
            _parent = pParent;
            // Recurses once per level of the contact tree; passing this sets each child's Parent
            // to the current node.
            _children = new List<ActiveDirectoryContactViewModel>(_contact.Children.Select(child => new ActiveDirectoryContactViewModel(child, this)).ToList());
        }

        public string Email
        {
            get { return _strEmail; }
            set { 
                _strEmail = value;
                // Raises PropertyChanged even when the value is unchanged, unlike the selection
                // flags.
                onPropertyChanged("Email");
            }
        
        }

        /// <summary>
        /// Returns the live list, so callers' edits change this node's children directly.
        /// </summary>
        public List<ActiveDirectoryContactViewModel> Children
        {
            get { return _children; }
        }

        public string Name
        {
            get { return _strName; }
            set
            {
                _strName = value;
                onPropertyChanged("Name");
            }
        }

        public ActiveDirectoryContactViewModel Parent
        {
            get
            {
                return _parent;
            }
        }

        public bool IsSelectedInAvailableItems
        {
            get { return _isSelectedInAvailableItems; }
            set
            {
                // Notifies only on a real change, so setting true twice raises one event.
                if (value != _isSelectedInAvailableItems)
                {
                    _isSelectedInAvailableItems = value;
                    onPropertyChanged("IsSelectedInAvailableItems");
                }
            }
        }

        public bool IsSelectedInSelectedItems
        {
            get { return _isSelectedInSelectedItems; }
            set
            {
                if (value != _isSelectedInSelectedItems)
                {
                    _isSelectedInSelectedItems = value;
                    onPropertyChanged("IsSelectedInSelectedItems");
                }
            }
        }
    }
}
