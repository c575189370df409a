/*
 * A playing card drawn as a stretched picture box with a yellow label in its centre, which shows a
 * default mark until the card is picked. Pressing the mouse on the card or its label records the
 * card in the FirstCard or SecondCard slot of the shared game form and compares face values.
 * Releasing the mouse then either removes and scores a matched pair or starts the form's
 * one-second timer that hides a wrong pair again. Clicks are ignored while that timer is running.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace RememberIfYouCan
{
    public class Card : System.Windows.Forms.PictureBox
    {
        #region Public member variables

        public bool IsClicked = false;
        /// <summary>
        /// The label's text colour while the card is hidden; the form's timer handler restores it
        /// after a wrong pair.
        /// </summary>
        public Color DefaultColor = Color.Black;

        /// <summary>
        /// Covers the centre of the card and shows DefaultText while hidden and FaceValue followed
        /// by CardDesign when picked; the game form resets its text and colour directly.
        /// </summary>
        public Label CardLabel1;

        #endregion

        #region Private member variables

        /// <summary>
        /// The shared game form that every card reads and writes pick state on.
        /// </summary>
        private static CardGameGUI mSingletonAccess = CardGameGUI.GetSingleton;
        /// <summary>
        /// FaceValue and CardDesign are filled in by the deck builder after construction; "X" is
        /// what a hidden card shows.
        /// </summary>
        private string mCardDesign, mFaceValue, mDefaultText = "X";
        /// <summary>
        /// Blue marks a first pick and a matching second pick; red marks both cards of a wrong
        /// pair.
        /// </summary>
        private Color mCorrectColor = Color.Blue, mWrongColor = Color.Red;
        private System.ComponentModel.IContainer components = null;

        #endregion

        #region Public member properties

        public string CardDesign
        {
            get
            {
                return mCardDesign;
            }

            set
            {
                mCardDesign = value;
            }
        }

        public string DefaultText
        {
            get
            {
                return mDefaultText;
            }

            set
            {
                mDefaultText = value;
            }
        }

        public string FaceValue
        {
            get
            {
                return mFaceValue;
            }

            set
            {
                mFaceValue = value;
            }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Size is a share of the primary screen. Integer division runs before the multiply, so on
        /// a 1920x1080 screen the height is 1080/100*17 = 170 and the width is 1920/100*6 = 114.
        /// </summary>
        public Card(int x, int y)
        {
            InitializeComponent();
            this.SuspendLayout();
            this.Location = new Point(x, y);
            this.Height = Screen.PrimaryScreen.Bounds.Height / 100 * 17;
            this.Width = Screen.PrimaryScreen.Bounds.Width / 100 * 6;
            SizeMode = PictureBoxSizeMode.StretchImage;
            Image = Properties.Resources.card;
            // The label is built while FaceValue is still unset, so it starts out showing the
            // default mark.
            CardLabel1 = new Label
            {
                Text = DefaultText,
                Font = new Font("Sans-serif", 15, FontStyle.Bold),
                AutoSize = false,
                Size = new Size(this.Width / 2 + 20, this.Height / 2),
                ForeColor = DefaultColor,
                BackColor = Color.Yellow,
                TextAlign = ContentAlignment.MiddleCenter,
            };
            // Centres the label. For a 114x170 card the label is 77x85, which puts it at (57-38,
            // 85-42) = (19, 43).
            CardLabel1.Location = new Point((this.Size.Width / 2) - CardLabel1.Width / 2, (this.Size.Height / 2) - CardLabel1.Height / 2);
            this.Controls.Add(CardLabel1);
            // wiring up event handlers
            CardLabel1.MouseDown += new MouseEventHandler(CardLabel1_MouseDown);
            CardLabel1.MouseUp += new MouseEventHandler(CardLabel1_MouseUp);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        #region Event handlers

        /// <summary>
        /// A click is ignored when two cards are already picked. Only the face value is compared
        /// and the suit is ignored, so 7♠ and 7♥ match. A mismatch passes the turn to the other
        /// player at once, before the mouse is released.
        /// </summary>
        private void CardLabel1_MouseDown(object sender, MouseEventArgs e)
        {
            // TimerWatch is null until the first wrong pair, and it is disabled after it ticks;
            // only a running timer blocks the click.
            if (mSingletonAccess.TimerWatch != null && mSingletonAccess.TimerWatch.Enabled == true)
            {
                return;
            }
            if (mSingletonAccess.FirstCard == null)
            {
                mSingletonAccess.FirstCard = this;
                CardLabel1.Text = this.FaceValue + this.CardDesign; // temporary show only
                CardLabel1.ForeColor = mCorrectColor;
            }
            else if (mSingletonAccess.SecondCard == null)
            {
                // Clicking the first card again must not pair it with itself.
                if (mSingletonAccess.FirstCard == this) // guard
                {
                    return;
                }
                mSingletonAccess.SecondCard = this;
                CardLabel1.Text = this.FaceValue + this.CardDesign; // temporary show only
                if (mSingletonAccess.FirstCard.FaceValue.CompareTo(mSingletonAccess.SecondCard.FaceValue) == 0)
                {
                    CardLabel1.ForeColor = mCorrectColor;
                    mSingletonAccess.IsMatched = true;
                    mSingletonAccess.IsWrongPair = false;
                }
                else
                {
                    mSingletonAccess.FirstCard.CardLabel1.ForeColor = mWrongColor;
                    mSingletonAccess.SecondCard.CardLabel1.ForeColor = mWrongColor;
                    mSingletonAccess.IsMatched = false;
                    mSingletonAccess.IsWrongPair = true;
                    mSingletonAccess.TogglePlayer();
                }
            }
        }

        /// <summary>
        /// Nothing happens after only one pick, because neither flag is set yet. For a match the
        /// pair stays visible for half a second, is disposed and so removed from the board, and is
        /// then scored for the current player, who keeps the turn.
        /// </summary>
        private void CardLabel1_MouseUp(object sender, MouseEventArgs e)
        {
            if (mSingletonAccess.TimerWatch != null && mSingletonAccess.TimerWatch.Enabled == true)
            {
                return;
            }

            if (mSingletonAccess.IsMatched == true)
            {
                // The flag is cleared first so that a later mouse-up does not remove and score the
                // same pair again.
                mSingletonAccess.IsMatched = false; // set back to default
                System.Threading.Thread.Sleep(500);
                mSingletonAccess.FirstCard.Dispose();
                mSingletonAccess.FirstCard = null;
                mSingletonAccess.SecondCard.Dispose();
                mSingletonAccess.SecondCard = null;
                mSingletonAccess.ClickCount = 0;
                mSingletonAccess.IncrementPlayer();
            }

            // IsWrongPair stays true until the timer ticks, but later mouse-ups return early while
            // the timer runs, so only one timer starts per wrong pair.
            if (mSingletonAccess.IsWrongPair == true)
            {
                mSingletonAccess.waitToCloseCards();
            }
        }

        /// <summary>
        /// Sends presses on the card area outside the label to the same handler; the sender
        /// argument is not used there.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            CardLabel1_MouseDown(this, e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            CardLabel1_MouseUp(this, e);
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseHover(e);
            this.Cursor = Cursors.Hand;
        }

        #endregion

        #region Clean up

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the container that Dispose releases.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }

        #endregion
    }
}
