/*
 * Builds one EditNotesResult from the values passed in, binds the page to it and hands that same
 * object to the caller's handler on Save.
 */
using System;
using Xamarin.Forms;
using GalbeRio.CustomViews;
using GalbeRio.ViewModels.Notes;

namespace GalbeRio.Views.Manager.Notes
{
    /// <summary>
    /// Edits all the notes of a shift; saving hands every field back to the caller, which closes
    /// the page.
    /// </summary>
    public partial class EditNotesPage : BaseContentPage
    {
        readonly EditNotesResult _result;
        readonly EventHandler<EditNotesResult> _saveChangesEventHandler;

        public EditNotesPage(string note, string siteNote, string longNote, string internalNote, string customerNote, string invoiceNote, string poNumber, bool canViewNote, EventHandler<EditNotesResult> saveChangesEventHandler)
        {
            InitializeComponent();

            _saveChangesEventHandler = saveChangesEventHandler;
            // The same object is both the BindingContext and the value passed on save, so whatever
            // the page's bindings write into it is what the caller receives, including the
            // CanViewNote flag passed in.
            BindingContext = _result = new EditNotesResult
            {
                Note = note,
                SiteNote = siteNote,
                LongNote = longNote,
                InternalNote = internalNote,
                CustomerNote = customerNote,
                InvoiceNote = invoiceNote,
                PONumber = poNumber,
                CanViewNote = canViewNote
            };
        }

        void SaveToolbarItem_Clicked(object sender, EventArgs e)
        {
            // With no handler given, Save does nothing.
            _saveChangesEventHandler?.Invoke(this, _result);
        }
    }
}
