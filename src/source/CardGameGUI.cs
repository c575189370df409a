/*
 * Main window of a two-player memory game, and the single shared state that the cards read and
 * write. GetSingleton builds the form once, lays out the menu, the two score labels and 52
 * face-down cards, and shuffles their values; when the form is first shown, it asks for player
 * names. Cards fill FirstCard and SecondCard, set IsMatched or IsWrongPair, and call
 * IncrementPlayer, TogglePlayer and waitToCloseCards. A one-second timer turns a wrong pair face
 * down again. When every pair is gone a result box appears and a new game can be started, which
 * disposes the board and runs StartGame again.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace RememberIfYouCan
{
    public class CardGameGUI : Form
    {
        #region Public member variables

        public int ClickCount;
        /// <summary>
        /// These hold the current picks in order, and null means the slot is empty. They are
        /// cleared after a matched pair is removed, after the timer hides a wrong pair, and at each
        /// new game.
        /// </summary>
        public Card FirstCard;
        public Card SecondCard;
        /// <summary>
        /// A new timer is created for each wrong pair, and cards ignore clicks while it is enabled.
        /// </summary>
        public Timer TimerWatch;

        #endregion

        #region Private member variables

        private System.Windows.Forms.MenuStrip mMenu;
        // File menu
        private System.Windows.Forms.ToolStripMenuItem mTsmiFile;
        private System.Windows.Forms.ToolStripMenuItem mTsmiNewGame;
        private System.Windows.Forms.ToolStripMenuItem mTsmiExitGame;
        // Help menu
        private System.Windows.Forms.ToolStripMenuItem mTsmiHelp;
        private System.Windows.Forms.ToolStripMenuItem mTsmiAboutGame;
        private System.Windows.Forms.ToolStripMenuItem mTsmiGameRule;
        // Forms
        private System.Windows.Forms.Form mFrmAboutBox;
        // Labels
        private Label mLblPlayer1;
        private Label mLblPlayer2;
        private Label mLblAboutBoxContent1;
        private Label mLblAboutBoxContent2;

        /// <summary>
        /// Holds all 52 cards, including those already disposed after a match; a new game disposes
        /// every entry.
        /// </summary>
        private Card[] mCrdDeck;
        private Random mRandNumber;
        /// <summary>
        /// Scratch string used both for shuffle swaps and for the name prompts.
        /// </summary>
        private string mTemp;
        /// <summary>
        /// Pixel position of the next card to place; CreateDeck advances it and InitializeValues
        /// resets it.
        /// </summary>
        private int mX, mY;

        /// <summary>
        /// Uses double-checked locking. The instance is stored before StartGame runs, so cards
        /// built inside StartGame that read GetSingleton get this same form.
        /// </summary>
        public static CardGameGUI GetSingleton
        {
            get {
                if (sCggSingleton == null)
                {
                    lock (sObjLock)
                    {
                        if (sCggSingleton == null)
                        {
                            sCggSingleton = new CardGameGUI();
                            sCggSingleton.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
                            sCggSingleton.Icon = Properties.Resources.CardIcon;
                            sCggSingleton.InitializeComponent();
                            sCggSingleton.StartGame();
                        }
                    }
                }
                return sCggSingleton;
            }
        }

        /// <summary>
        /// Card sets one of these on the second pick. IsMatched is cleared on mouse-up, and
        /// IsWrongPair is cleared by the timer tick or by InitializeValues.
        /// </summary>
        public bool IsMatched = false;
        public bool IsWrongPair = false;
        /// <summary>
        /// The player whose turn it is gets the bold 20-point font and the other player gets the
        /// regular one.
        /// </summary>
        private Font mFont = new Font("Sans-Serif", 10, FontStyle.Regular), mFontCurrentPlayer = new Font("Sans-serif", 20, FontStyle.Bold), mFontOtherPlayer = new Font("Sans-serif", 20, FontStyle.Regular);
        /// <summary>
        /// These names persist across new games, because InitializeValues does not reset them.
        /// </summary>
        private string mPlayer1 = "Player 1", mPlayer2 = "Player 2";
        /// <summary>
        /// Cards still on the board; each match subtracts 2, and reaching 0 ends the game.
        /// </summary>
        private int mCardCount = NUMBER_OF_CARDS, mScore1 = 0, mScore2 = 0;
        private const int NUMBER_OF_CARDS = 52;

        private enum ECurrentPlayer
        {
            PLAYER1,
            PLAYER2
        };

        private ECurrentPlayer EPlayer;
        private static CardGameGUI sCggSingleton = null;
        private static Object sObjLock = new Object();
        private System.ComponentModel.IContainer components = null;

        #endregion

        #region 'Infrastructure' game level functions - constructor, cleanup

        /// <summary>
        /// Private so that the only instance comes from GetSingleton.
        /// </summary>
        private CardGameGUI()
        { }

        /// <summary>
        /// Initialize all variables. *Important*: This initialization is done at each new game
        /// </summary>
        private void InitializeValues()
        {
            EPlayer = ECurrentPlayer.PLAYER1;
            mCrdDeck = null;
            mCardCount = NUMBER_OF_CARDS;
            mX = 100;
            mY = 150;
            mScore1 = 0;
            mScore2 = 0;
            mTemp = "";
            ClickCount = 0;
            FirstCard = null;
            SecondCard = null;
            IsWrongPair = false;
        }

        /// <summary>
        /// Set the default window (GUI) for the game.
        /// </summary>
        private void StartGame()
        {
            // Values are reset first so that the deck starts at the grid origin with empty pick
            // slots and zero scores.
            InitializeValues();
            this.ShowIcon = true;
            this.FormBorderStyle = FormBorderStyle.Fixed3D;
            this.BackColor = Color.Green;
            this.Text = "Remember If You Can";
            this.AutoScroll = true;
            this.WindowState = FormWindowState.Maximized;
            this.PerformAutoScale();

            // Setup MenuItems
            mMenu = new MenuStrip
            {
                AllowMerge = false,
                AutoSize = true,
                Font = mFont,
            };
            mTsmiFile = new ToolStripMenuItem
            {
                AutoSize = true,
                Text = "&File",
                Font = mFont,
            };
            mTsmiNewGame = new ToolStripMenuItem
            {
                AutoSize = true,
                Text = "&New",
                Font = mFont,
            };
            mTsmiExitGame = new ToolStripMenuItem
            {
                AutoSize = true,
                Text = "E&xit",
                Font = mFont,
            };
            mTsmiHelp = new ToolStripMenuItem
            {
                AutoSize = true,
                Text = "Help",
                Font = mFont,
            };
            mTsmiAboutGame = new ToolStripMenuItem
            {
                AutoSize = true,
                Text = "About",
                Font = mFont,
            };
            mTsmiGameRule = new ToolStripMenuItem
            {
                AutoSize = true,
                Text = "Rule",
                Font = mFont,
            };
            // Ctrl+N starts a new game, Ctrl+X exits and F1 shows the rules.
            mTsmiNewGame.ShortcutKeys = Keys.N | Keys.Control;
            mTsmiExitGame.ShortcutKeys = Keys.X | Keys.Control;
            mTsmiGameRule.ShortcutKeys = Keys.F1;

            mTsmiFile.DropDownItems.Add(mTsmiNewGame);
            mTsmiFile.DropDownItems.Add(mTsmiExitGame);
            mTsmiHelp.DropDownItems.Add(mTsmiGameRule);
            mTsmiHelp.DropDownItems.Add(mTsmiAboutGame);
            mMenu.Items.Add(mTsmiFile);
            mMenu.Items.Add(mTsmiHelp);
            this.Controls.Add(mMenu);

            mTsmiNewGame.Click += new EventHandler(mTsmiNewGame_Click);
            mTsmiExitGame.Click += new EventHandler(mTsmiExitGame_Click);
            mTsmiAboutGame.Click += new EventHandler(mTsmiAboutGame_Click);
            mTsmiGameRule.Click += new EventHandler(mTsmiGameRule_Click);

            mLblPlayer1 = new Label()
            {
                Text = mPlayer1 + ": " + mScore1,
                Location = new Point(10, 50),
                AutoSize = true,
                Font = new Font("Sans-serif", 15, FontStyle.Regular),
                BorderStyle = System.Windows.Forms.BorderStyle.None,
            };
            // Placed 50 pixels below the first player's label.
            mLblPlayer2 = new Label()
            {
                Text = mPlayer2 + ": " + mScore2,
                Location = new Point(10, mLblPlayer1.Location.Y + 50),
                AutoSize = true,
                Font = new Font("Sans-serif", 15, FontStyle.Regular),
                BorderStyle = System.Windows.Forms.BorderStyle.None,
            };
            this.Controls.Add(mLblPlayer1);
            this.Controls.Add(mLblPlayer2);

            // CreateDeck must run before ShuffleDeck, because shuffling needs the filled array and
            // the Random that CreateDeck creates.
            CreateDeck();
            ShuffleDeck();
            // Shown fires once, when the form first appears; a later new game asks for names by
            // calling the handler directly.
            this.Shown += new EventHandler(CardGameGUI_Shown);
        }

        #endregion

        #region Utility functions

        /// <summary>
        /// Card i gets face aFaceValue[i % 13] and suit aDesign[i / 13], so i = 14 gives "2" with
        /// the second suit. Cards are laid 10 pixels apart in four rows of 13.
        /// </summary>
        private void CreateDeck()
        {
            mRandNumber = new Random();
            String[] aFaceValue = { "A", "2", "3", "4", "5", "6", "7", "8", "9", "10", "J", "Q", "K" };
            String[] aDesign = { "♠", "♥", "♣", "♦" };

            mCrdDeck = new Card[NUMBER_OF_CARDS];
            for (int i = 0; i < NUMBER_OF_CARDS; i++)
            {
                mCrdDeck[i] = new Card(mX, mY);
                mCrdDeck[i].FaceValue = aFaceValue[i % 13];
                mCrdDeck[i].CardDesign = aDesign[i / 13];
                this.Controls.Add(mCrdDeck[i]);
                mX = mX + mCrdDeck[i].Width + 10;
                // This is true at i = 12, 25, 38 and 51, which sends mX back to the left edge and
                // moves mY down one card height plus 10.
                if ((i + 1) % 13 == 0)
                {
                    mX = 100;
                    mY = mY + mCrdDeck[i].Height + 10;
                }
            }
        }

        /// <summary>
        /// Swaps face value and suit between card i and a random index from 0 to 51; the cards keep
        /// their screen positions and only their contents move. When num equals i the swap changes
        /// nothing.
        /// </summary>
        private void ShuffleDeck()
        {
            for (int i = 0; i < NUMBER_OF_CARDS; i++)
            {
                int num = mRandNumber.Next(NUMBER_OF_CARDS);
                mTemp = mCrdDeck[i].FaceValue;
                mCrdDeck[i].FaceValue = mCrdDeck[num].FaceValue;
                mCrdDeck[num].FaceValue = mTemp;
                mTemp = mCrdDeck[i].CardDesign;
                mCrdDeck[i].CardDesign = mCrdDeck[num].CardDesign;
                mCrdDeck[num].CardDesign = mTemp;
            }
        }

        /// <summary>
        /// OK disposes the form, which ends the message loop started on it; Cancel leaves the game
        /// running.
        /// </summary>
        private void CloseGame()
        {
            DialogResult dr = MessageBox.Show("Want to close game?", "Exit", MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
            if (dr == System.Windows.Forms.DialogResult.OK)
            {
                this.Dispose();
            }
        }

        /// <summary>
        /// Called from a card's mouse-up after a wrong pair; the tick handler hides both cards
        /// again after 1000 ms.
        /// </summary>
        public void waitToCloseCards()
        {
            TimerWatch = new Timer();
            TimerWatch.Interval = 1000; // 1 second
            TimerWatch.Tick += new EventHandler(TimerWatch_Tick);
            TimerWatch.Start();
        }

        /// <summary>
        /// The current player scores and keeps the turn. After 26 matches mCardCount falls from 52
        /// to 0. For example, scores of 15 and 11 report a win by 4 points.
        /// </summary>
        public void IncrementPlayer()
        {
            if (EPlayer == ECurrentPlayer.PLAYER1)
                mScore1++;
            else
                mScore2++;
            mCardCount -= 2;
            UpdateScore();

            if (mCardCount == 0)
            {
                if (mScore1 > mScore2)
                    MessageBox.Show(String.Format(mPlayer1 + " wins by {0} points", (mScore1 - mScore2)), "WINNER", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                else if (mScore2 > mScore1)
                    MessageBox.Show(String.Format(mPlayer2 + " wins by {0} points", (mScore2 - mScore1)), "WINNER", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                else
                    MessageBox.Show(String.Format("Match tie", (mScore2 - mScore1)), "TIE", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                // The new-game handler still asks Yes or No; the null arguments are only passed on
                // to the name prompt, which does not read them.
                mTsmiNewGame_Click(null, null);
            }
        }
        /// <summary>
        /// Called on a mismatch; it flips the turn and redraws the labels so the bold font follows
        /// the new player.
        /// </summary>
        public void TogglePlayer()
        {
            if (EPlayer == ECurrentPlayer.PLAYER1)
                EPlayer = ECurrentPlayer.PLAYER2;
            else
                EPlayer = ECurrentPlayer.PLAYER1;
            UpdateScore();
        }

        /// <summary>
        /// Rewrites both labels with the current names and scores; exactly one label gets the
        /// current-player font.
        /// </summary>
        public void UpdateScore()
        {
            mLblPlayer1.Text = mPlayer1 + ": " + mScore1;
            mLblPlayer2.Text = mPlayer2 + ": " + mScore2;
            if (EPlayer == ECurrentPlayer.PLAYER1)
                mLblPlayer1.Font = mFontCurrentPlayer;
            else
                mLblPlayer1.Font = mFontOtherPlayer;

            if (EPlayer == ECurrentPlayer.PLAYER2)
                mLblPlayer2.Font = mFontCurrentPlayer;
            else
                mLblPlayer2.Font = mFontOtherPlayer;
        }

        #endregion

        #region GUI event handlers
        //  GUI Events handlers
        private void mTsmiGameRule_Click(object sender, EventArgs e)
        {
            // A new rule window is built on each click; ShowDialog blocks until it is closed.
            Form frmGameRule = new Form()
            {
                Text = "Rule",
                Size = new Size(500, 200),
                StartPosition = FormStartPosition.CenterScreen,
                FormBorderStyle = FormBorderStyle.Fixed3D,
                Icon = Icon,
                ShowInTaskbar = false,
                MinimizeBox = false,
                MaximizeBox = false,
            };
            Label lblGameRule = new Label()
            {
                Text = "Click any 2 cards to match face values (eg. Card A with any design).\n" +
                    "If matched, score increments and player continues to play.\n" +
                    "If not matched, wait for a second and player-turn changes to other.\nPlayer with highest score wins.",
                AutoSize = true,
                Font = new Font("", 10),
            };

            frmGameRule.Controls.Add(lblGameRule);
            frmGameRule.ShowDialog();
        }

        private void mTsmiAboutGame_Click(object sender, EventArgs e)
        {
            // Stored in a field so that the SizeChanged handler can read the window width.
            mFrmAboutBox = new Form()
            {
                Text = "About",
                Size = new Size(300, 200),
                StartPosition = FormStartPosition.CenterScreen,
                FormBorderStyle = FormBorderStyle.Fixed3D,
                Icon = Icon,
                ShowInTaskbar = false,
                MinimizeBox = false,
                MaximizeBox = false,
            };
            mLblAboutBoxContent1 = new Label()
            {
                Font = new Font("", 9),
                Text = "Remember If You Can - V1.1" + "\n\n" + "Author: Sam Carter" + "\n© 2015. All rights reserved.\n",
                AutoSize = true,
                TextAlign = ContentAlignment.MiddleLeft,
            };
            // Subscribed before the label is added, so the auto-size pass that follows the add
            // already re-centres it.
            mLblAboutBoxContent1.SizeChanged += new EventHandler(mLblAboutBoxContent1_SizeChanged);
            // Docking to the bottom decides where this label sits, whatever its Location says.
            mLblAboutBoxContent2 = new Label()
            {
                Text = "Mail: sam.carter@mail.example",
                ForeColor = Color.Blue,
                AutoSize = true,
                Font = new Font("Sans-serif", 10, FontStyle.Underline),
                Location = new Point(0, mLblAboutBoxContent1.Location.Y + mLblAboutBoxContent1.Height + 20),
                Dock = DockStyle.Bottom,
            };
            mLblAboutBoxContent2.MouseHover += new EventHandler(mLblAboutBoxContent2_MouseHover);

            mFrmAboutBox.Controls.Add(mLblAboutBoxContent1);
            mFrmAboutBox.Controls.Add(mLblAboutBoxContent2);
            // A click opens the address through Process.Start, which hands it to the system's
            // default handler.
            mLblAboutBoxContent2.Click += new EventHandler(mLblAboutBoxContent2_Click);
            mFrmAboutBox.ShowDialog();
        }

        /// <summary>
        /// Stopping and disposing the timer makes it fire only once, and a disabled timer lets
        /// cards take clicks again. With both slots empty there is nothing to hide; otherwise both
        /// cards go back to the default mark and colour and the pick state is cleared.
        /// </summary>
        private void TimerWatch_Tick(object sender, EventArgs e)
        {
            TimerWatch.Stop();
            TimerWatch.Dispose();

            if (FirstCard == null && SecondCard == null)
            {
                // do nothing. In certain situation we get this condition, guarding from exceptions
            }
            else
            {
                FirstCard.IsClicked = false;
                FirstCard.CardLabel1.Text = FirstCard.DefaultText;
                FirstCard.CardLabel1.ForeColor = FirstCard.DefaultColor;

                SecondCard.IsClicked = false;
                SecondCard.CardLabel1.Text = SecondCard.DefaultText;
                SecondCard.CardLabel1.ForeColor = SecondCard.DefaultColor;

                FirstCard = null;
                SecondCard = null;
                IsWrongPair = false;
                ClickCount = 0;
            }
        }

        /// <summary>
        /// Yes disposes every card, the menu and the labels, then runs InitializeComponent and
        /// StartGame to rebuild the values, menu, labels and a freshly shuffled deck. The previous
        /// names appear in the prompts that follow.
        /// </summary>
        private void mTsmiNewGame_Click(object sender, EventArgs e)
        {
            DialogResult dr = MessageBox.Show("New game?", "New Game", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            if (dr == System.Windows.Forms.DialogResult.Yes)
            {
                foreach (Card crd in mCrdDeck)
                {
                    crd.Dispose();
                }
                mMenu.Dispose();
                mLblPlayer1.Dispose();
                mLblPlayer2.Dispose();

                // reinitialize the container and variables
                InitializeComponent();
                StartGame();

                // Taking the names of player
                CardGameGUI_Shown(sender, e);
            }
        }

        private void mTsmiExitGame_Click(object sender, EventArgs e)
        {
            CloseGame();
        }

        private void mLblAboutBoxContent1_SizeChanged(object sender, EventArgs e)
        {
            // Centres the text horizontally, 10 pixels from the top. For a client width of 284 and
            // text 180 wide, x = 142 - 90 = 52.
            SizeF dim = mLblAboutBoxContent1.CreateGraphics().MeasureString(mLblAboutBoxContent1.Text, mLblAboutBoxContent1.Font);
            mLblAboutBoxContent1.Location = new Point((mFrmAboutBox.ClientSize.Width / 2) - ((int)dim.Width / 2), 10);
        }

        private void mLblAboutBoxContent2_Click(object sender, EventArgs e)
        {
            System.Diagnostics.Process.Start("http://www.outlook.com");
        }

        private void mLblAboutBoxContent2_MouseHover(object sender, EventArgs e)
        {
            mLblAboutBoxContent2.Cursor = Cursors.Hand;
        }

        /// <summary>
        /// An empty result, which InputBox also returns on Cancel, keeps the existing name. The -1
        /// arguments let InputBox choose its own position.
        /// </summary>
        private void CardGameGUI_Shown(object sender, EventArgs e)
        {
            // Get the player(Alice) name
            mTemp = Microsoft.VisualBasic.Interaction.InputBox(String.Format(mPlayer1 + " name: "), "Player name", String.Format("Alice"), -1, -1);
            if (mTemp != String.Empty)
            {
                mPlayer1 = mTemp;
            }
            // Get the player(Bob) name
            mTemp = Microsoft.VisualBasic.Interaction.InputBox(String.Format(mPlayer2 + " name: "), "Player name", String.Format("Bob"), -1, -1);
            if (mTemp != String.Empty)
            {
                mPlayer2 = mTemp;
            }
            UpdateScore();
        }
        /// <summary>
        /// Cancel is set after CloseGame returns, so closing the window ends the game only when the
        /// user confirms and CloseGame disposes the form.
        /// </summary>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            base.OnClosing(e);
            CloseGame();
            e.Cancel = true;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Gives only a small base size and a name; StartGame then maximizes the window.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // CardGameGUI
            // 
            this.ClientSize = new System.Drawing.Size(245, 216);
            this.MinimizeBox = false;
            this.Name = "CardGameGUI";
            this.Text = "CardGameGUI";
            this.ResumeLayout(false);
        }

        #endregion
    }
}
