using System;
using System.Collections.Generic;
using Xamarin.Forms;
using GalbeRio.Views.Common.ComplianceForm.Cell.CellViewModel;

namespace GalbeRio.Views.Common.ComplianceForm.Cell
{
    /// <summary>
    /// Picks the cell for each question view model. One template is kept per cell type, as the list
    /// view requires when it reuses cells; a question type with no cell of its own shows as text.
    /// </summary>
    public class QuestionTemplateSelector : DataTemplateSelector
    {
        static readonly Dictionary<Type, DataTemplate> Templates = new Dictionary<Type, DataTemplate>
        {
            { typeof(DatePickerCellViewModel), new DataTemplate(typeof(DatePickerViewCell)) },
            { typeof(LocationCellViewModel), new DataTemplate(typeof(LocationViewCell)) },
            { typeof(MultiLineCellViewModel), new DataTemplate(typeof(MultiLineViewCell)) },
            { typeof(MultiSelectionCellViewModel), new DataTemplate(typeof(MultiSelectionViewCell)) },
            { typeof(NumberCellViewModel), new DataTemplate(typeof(NumberViewCell)) },
            { typeof(PhotoCellViewModel), new DataTemplate(typeof(PhotoViewCell)) },
            { typeof(SignatureCellViewModel), new DataTemplate(typeof(SignatureViewCell)) },
            { typeof(SingleSelectCellViewModel), new DataTemplate(typeof(SelectionViewCell)) },
            { typeof(TextCellViewModel), new DataTemplate(typeof(TextViewCell)) },
            { typeof(TimePickerCellViewModel), new DataTemplate(typeof(TimePickerViewCell)) },
        };

        static readonly DataTemplate TitleTemplate = new DataTemplate(() =>
        {
            var cell = new TextCell();
            cell.SetBinding(TextCell.TextProperty, nameof(BaseIncidentReportQuestionViewModel.Title));
            return cell;
        });

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            return item != null && Templates.TryGetValue(item.GetType(), out var template) ? template : TitleTemplate;
        }
    }
}
