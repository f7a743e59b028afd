/*
 * Collects an incident report through a Bot Framework FormFlow dialog. Each property's attribute
 * supplies the question asked for it, and BuildForm turns the class into a form that opens with an
 * instructions message.
 */
using Microsoft.Bot.Builder.FormFlow;
using System;
using System.Xml.Serialization;

namespace ZenleNo.Dialogs
{
    /// <summary>
    /// Marked serializable because FormFlow keeps the partly filled form in dialog state between
    /// user messages.
    /// </summary>
    [Serializable]   
    public class IncidentForm
    {
        [Prompt("Please enter a small summary of the issue")]
        public string Summary { get; set; }

        [Prompt("Please describe the issue in detail")]
        public string Description { get; set; }

        /// <summary>
        /// In this template, {&amp;} becomes the field's description and {||} the enum choices,
        /// shown one per line without numbers.
        /// </summary>
        [Template(Microsoft.Bot.Builder.FormFlow.TemplateUsage.EnumSelectOne, "Please select an appropriate {&} for the issue. {||}", ChoiceStyle = ChoiceStyleOptions.PerLineNoNumbers)]
        public ImpactOptions Impact { get; set; }

        [Template(Microsoft.Bot.Builder.FormFlow.TemplateUsage.EnumSelectOne, "Please select an appropriate {&} for resolution of the issue. {||}", ChoiceStyle = ChoiceStyleOptions.PerLineNoNumbers)]
        public UrgencyOptions Urgency { get; set; }  

        /// <summary>
        /// No fields are added explicitly, so Build includes every public field and property of the
        /// class.
        /// </summary>
        public IForm<IncidentForm> BuildForm()
        {
            return new FormBuilder<IncidentForm>()
                .Message("Please answer all the questions to raise a Snow ticket\n\n"+
                "You can type following options at any point of time while filling out the form\n\n"+
                "Quit : Quit/cancel the incident form. Incident will not be raised\n\n"+
                "Reset : To start over filling the form\n\n"+
                "Back : To go to previous step/question")
                .Build();
        }
    }
}
