/*
 * Lists certificates one per line and records which line the user picks. Callers clear and fill
 * the list, show the form, then read GetSelectedListItemIndex. Lines are added in collection
 * order, so the index points to the same position in the collection. Only the select button or a
 * double-click sets the index, and both close the form.
 */
using PRIVITIA.Welfare.Titan.Util;
using System;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;

namespace PRIVITIA.Welfare.Titan
{
    public partial class CertificatePicker : Form
    {
        /// <summary>
        /// Stays -1 if the form is closed any other way, and becomes -1 if the user confirms with
        /// nothing selected.
        /// </summary>
        private int _selectedListItemIndex = -1;

        public CertificatePicker()
        {
            InitializeComponent();

            StartPosition = FormStartPosition.CenterScreen;
            CertificateList.DoubleClick += CertificateList_DoubleClick;
        }

        public void ClearListItems()
        {
            CertificateList.Items.Clear();
        }

        public void AddListItems(X509Certificate2Collection certificateCollection)
        {
            foreach (X509Certificate2 cert in certificateCollection)
            {
                string org = StringUtil.GetPart(cert.Subject, "O", 0);
                string commonName = StringUtil.GetPart(cert.Subject, "CN", 0);
                string serialNumber = StringUtil.GetPart(cert.Subject, "SERIALNUMBER", 0);

                // Without a common name the raw subject is shown, or a placeholder if the subject
                // is empty, so every certificate still gets exactly one line.
                if (string.IsNullOrEmpty(commonName))
                {
                    CertificateList.Items.Add(string.IsNullOrEmpty(cert.Subject) ? "No certificate info found" : cert.Subject);
                }
                else
                {
                    var text = $"CN: {commonName}";
                    // Blank organisation or serial number parts are left out, so a subject with
                    // only a common name gives just "CN: name".
                    if (!string.IsNullOrWhiteSpace(org))
                    {
                        text += $", Org: {org}";
                    }
                    if (!string.IsNullOrWhiteSpace(serialNumber))
                    {
                        text += $", Serial number: {serialNumber}";
                    }
                    CertificateList.Items.Add(text);
                }
            }
        }

        public void SetSelectedListItemIndex(int selected)
        {
            CertificateList.SetSelected(selected, true);
        }

        public int GetSelectedListItemIndex()
        {
            return _selectedListItemIndex;
        }

        private void SelectButton_Click(object sender, EventArgs e)
        {
            _selectedListItemIndex = CertificateList.SelectedIndex;
            this.Close();
        }

        private void CertificateList_DoubleClick(object sender, EventArgs e)
        {
            _selectedListItemIndex = CertificateList.SelectedIndex;
            this.Close();
        }
    }
}
