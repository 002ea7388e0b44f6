namespace PritaRia
{
    using System;
    using System.Windows.Forms;

    /// <summary>
    /// A numeric text box with up/down buttons. The buttons do not change the value: they raise
    /// Incremented/Decremented with the current text, and the owner sets the stepped value.
    /// The value last set through Value is the validated one; an edit differing from it is not
    /// validated until the owner sets it, or is undone by RestorePreviouslyValidatedValue.
    /// </summary>
    public class SpinEditControl : UserControl
    {
        private readonly TextBox textBox;
        private readonly SpinEditExt spinButtons;
        private string validatedValue = string.Empty;

        /// <summary>
        /// Initializes a new instance of the <see cref="SpinEditControl"/> class.
        /// </summary>
        public SpinEditControl()
        {
            this.textBox = new TextBox { Dock = DockStyle.Fill, BorderStyle = BorderStyle.FixedSingle };
            this.spinButtons = new SpinEditExt { Dock = DockStyle.Right };
            this.Controls.Add(this.textBox);
            this.Controls.Add(this.spinButtons);
            this.Height = this.textBox.PreferredHeight;
            this.textBox.TextChanged += (sender, e) => this.TextChanged?.Invoke(this, e);
            this.textBox.GotFocus += (sender, e) => this.GotFocus?.Invoke(this, e);
            this.textBox.KeyDown += (sender, e) => this.OnKeyDown(e);
            this.spinButtons.UpClick += (sender, e) => this.Incremented?.Invoke(this, new EventArgs<string>(this.textBox.Text));
            this.spinButtons.DownClick += (sender, e) => this.Decremented?.Invoke(this, new EventArgs<string>(this.textBox.Text));
        }

        /// <summary>
        /// Occurs when the up button is pressed; the value is the current text.
        /// </summary>
        public event EventHandler<EventArgs<string>> Incremented;

        /// <summary>
        /// Occurs when the down button is pressed; the value is the current text.
        /// </summary>
        public event EventHandler<EventArgs<string>> Decremented;

        /// <summary>
        /// Occurs when the text changes.
        /// </summary>
        public new event EventHandler<EventArgs> TextChanged;

        /// <summary>
        /// Occurs when the text box gets the focus.
        /// </summary>
        public new event EventHandler<EventArgs> GotFocus;

        /// <summary>
        /// Gets or sets the value; a value set here is the validated value.
        /// </summary>
        public string Value
        {
            get
            {
                return this.textBox.Text;
            }

            set
            {
                this.validatedValue = value ?? string.Empty;
                this.textBox.Text = this.validatedValue;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the text differs from the last validated value.
        /// </summary>
        public bool ControlNotValidated
        {
            get
            {
                return !string.Equals(this.textBox.Text, this.validatedValue, StringComparison.Ordinal);
            }
        }

        /// <summary>
        /// Puts the last validated value back into the text box.
        /// </summary>
        public void RestorePreviouslyValidatedValue()
        {
            this.textBox.Text = this.validatedValue;
        }
    }

    /// <summary>
    /// The up/down buttons of a <see cref="SpinEditControl"/>.
    /// </summary>
    public class SpinEditExt : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SpinEditExt"/> class.
        /// </summary>
        public SpinEditExt()
        {
            Button upButton = new Button { Dock = DockStyle.Top };
            Button downButton = new Button { Dock = DockStyle.Fill };
            upButton.Paint += (sender, e) => ControlPaint.DrawScrollButton(e.Graphics, upButton.ClientRectangle, ScrollButton.Up, ButtonState.Normal);
            downButton.Paint += (sender, e) => ControlPaint.DrawScrollButton(e.Graphics, downButton.ClientRectangle, ScrollButton.Down, ButtonState.Normal);
            this.Width = 18;
            this.Controls.Add(downButton);
            this.Controls.Add(upButton);
            upButton.Click += (sender, e) => this.UpClick?.Invoke(this, e);
            downButton.Click += (sender, e) => this.DownClick?.Invoke(this, e);
            this.Resize += (sender, e) => upButton.Height = this.Height / 2;
        }

        /// <summary>
        /// Occurs when the up button is clicked.
        /// </summary>
        public event EventHandler UpClick;

        /// <summary>
        /// Occurs when the down button is clicked.
        /// </summary>
        public event EventHandler DownClick;
    }
}
