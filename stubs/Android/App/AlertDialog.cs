// Stand-in for Android.App.AlertDialog: a dialog with a title, a message and buttons the user answers.
using Android.Content;
using Java.Lang;

namespace Android.App
{
    public class AlertDialog : Dialog
    {
        AlertDialog(Context context) : base(context) { }

        public class Builder : Java.Lang.Object
        {
            readonly Context context;
            string title, message;
            (string Text, EventHandler<DialogClickEventArgs> Handler, int Which)? positive, negative;

            /// <summary>
            /// The theme id is ignored here, unlike Android.
            /// </summary>
            public Builder(Context context, int themeResId) { this.context = context; }

            public Builder SetTitle(string title) { this.title = title; return this; }
            public Builder SetMessage(string message) { this.message = message; return this; }
            public Builder SetPositiveButton(ICharSequence text, EventHandler<DialogClickEventArgs> handler) { positive = (text?.ToString(), handler, -1); return this; }
            public Builder SetNegativeButton(ICharSequence text, EventHandler<DialogClickEventArgs> handler) { negative = (text?.ToString(), handler, -2); return this; }

            public AlertDialog Create()
            {
                var dialog = new AlertDialog(context);
                dialog.Shown.Title = title;
                dialog.Shown.Message = message;
                foreach (var b in new[] { positive, negative })
                    if (b is var (text, handler, which))
                        dialog.Shown.Buttons.Add((text, () =>
                        {
                            // Here the dialog is dismissed before the handler runs, while Android
                            // calls the handler first and dismisses after.
                            dialog.Dismiss();
                            handler?.Invoke(dialog, new DialogClickEventArgs(which));
                        }));
                return dialog;
            }

            public AlertDialog Show()
            {
                var dialog = Create();
                dialog.Show();
                return dialog;
            }
        }
    }
}
