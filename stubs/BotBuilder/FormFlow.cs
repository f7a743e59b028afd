// Stand-in for Bot Builder v3 FormFlow: a form asks its fields in declaration order, with the
// builder's message first; quit, reset and back work at every prompt.
using System;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.Bot.Builder.Dialogs;
using Microsoft.Bot.Connector;

namespace Microsoft.Bot.Builder.FormFlow
{
    public enum FormOptions
    {
        None,
        PromptInStart
    }

    public enum TemplateUsage
    {
        EnumSelectOne
    }

    public enum ChoiceStyleOptions
    {
        PerLineNoNumbers
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class PromptAttribute : Attribute
    {
        public string Pattern { get; }

        public PromptAttribute(string pattern)
        {
            Pattern = pattern;
        }
    }

    /// <summary>
    /// In the pattern "{&amp;}" is the field's name in words and "{||}" its choices.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class TemplateAttribute : PromptAttribute
    {
        public TemplateUsage Usage { get; }
        public ChoiceStyleOptions ChoiceStyle { get; set; }

        public TemplateAttribute(TemplateUsage usage, string pattern) : base(pattern)
        {
            Usage = usage;
        }
    }

    public interface IForm<T>
    {
        string Message { get; }
    }

    public delegate IForm<T> BuildFormDelegate<T>();

    public class FormBuilder<T> : IForm<T>
    {
        string _message;

        string IForm<T>.Message => _message;

        public FormBuilder<T> Message(string message)
        {
            _message = message;
            return this;
        }

        public IForm<T> Build() => this;
    }

    public class FormCanceledException<T> : OperationCanceledException
    {
        public string Last { get; set; }

        public FormCanceledException(string message, Exception inner = null) : base(message, inner)
        {
        }
    }

    public static class FormDialog
    {
        public static IDialog<T> FromForm<T>(BuildFormDelegate<T> buildForm, FormOptions options = FormOptions.None) where T : class, new()
        {
            return new FormDialog<T>(buildForm, options);
        }
    }

    [Serializable]
    public class FormDialog<T> : IDialog<T> where T : class, new()
    {
        readonly BuildFormDelegate<T> _buildForm;
        readonly FormOptions _options;
        readonly PropertyInfo[] _fields = typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance)
            .Where(p => p.CanWrite).OrderBy(p => p.MetadataToken).ToArray();
        T _state = new T();
        int _step;

        public FormDialog(BuildFormDelegate<T> buildForm, FormOptions options)
        {
            _buildForm = buildForm;
            _options = options;
        }

        public async Task StartAsync(IDialogContext context)
        {
            context.Wait(MessageReceivedAsync);
            if (_options == FormOptions.PromptInStart)
            {
                await context.PostAsync(_buildForm().Message);
                await PromptAsync(context);
            }
        }

        async Task MessageReceivedAsync(IDialogContext context, IAwaitable<IMessageActivity> result)
        {
            var text = ((await result).Text ?? "").Trim();
            var field = _fields[_step];
            context.Wait(MessageReceivedAsync);
            // Only quit, reset and back are commands here; Bot Builder's FormFlow also has help
            // and status.
            switch (text.ToLowerInvariant())
            {
                case "quit":
                    throw new FormCanceledException<T>("Form quit") { Last = field.Name };
                case "reset":
                    _state = new T();
                    _step = 0;
                    break;
                case "back":
                    _step = Math.Max(0, _step - 1);
                    break;
                default:
                    // A field that is not an enum gets the raw text, so only string properties can
                    // take it, whereas FormFlow also parses numbers, dates and yes/no. Text that
                    // names no enum value only repeats the prompt, with no message; FormFlow also
                    // accepts a choice's number and says when it did not understand.
                    if (!field.PropertyType.IsEnum)
                        field.SetValue(_state, text);
                    else if (Enum.GetNames(field.PropertyType).Any(name => name.Equals(text, StringComparison.OrdinalIgnoreCase)))
                        field.SetValue(_state, Enum.Parse(field.PropertyType, text, true));
                    else
                        break;
                    if (++_step == _fields.Length)
                    {
                        context.Done(_state);
                        return;
                    }
                    break;
            }
            await PromptAsync(context);
        }

        Task PromptAsync(IDialogContext context)
        {
            var field = _fields[_step];
            var words = Regex.Replace(field.Name, "(?<=[a-z])(?=[A-Z])", " ").ToLowerInvariant();
            var pattern = field.GetCustomAttribute<PromptAttribute>()?.Pattern
                ?? (field.PropertyType.IsEnum ? "Please select a {&} {||}" : "Please enter {&}");
            // Every enum name is offered, a 0 value included. FormFlow treats 0 as no value and
            // leaves it out.
            var choices = field.PropertyType.IsEnum ? "\n\n" + string.Join("\n\n", Enum.GetNames(field.PropertyType)) : "";
            return context.PostAsync(pattern.Replace("{&}", words).Replace("{||}", choices));
        }
    }
}
