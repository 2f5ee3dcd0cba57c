/*
 * Chooses the data template for each question item in a list, returning ToggleTemplate for every
 * item it is given.
 */
using Xamarin.Forms;
using GalbeRio.Common.Models.Question;
namespace GalbeRio.Views.Common.MobileTimeClockv2.Selector
{
    public class QuestionSelector : DataTemplateSelector
    {
        public DataTemplate ToggleTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            var question = item as Question;
            var questionTypeId = question.QuestionTypeId;
            return ToggleTemplate;
        }
    }
}
