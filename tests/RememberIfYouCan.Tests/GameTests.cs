/*
 * Drives one whole game of the card program through its window from a second thread, as xUnit
 * tests that must run in written order because each starts from the state the one before left.
 * GameFixture starts the program's entry point once and hands the same window to every test.
 * Helpers touch the window only through Invoke or BeginInvoke. Reads go through Ui and WaitFor.
 * Clicks and key presses are queued with BeginInvoke, so a modal dialog they open does not block
 * the test thread, which then finds that dialog by its title and presses its buttons.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using Xunit.Abstractions;
using Xunit.Sdk;

[assembly: TestCaseOrderer("RememberIfYouCan.Tests.DeclarationOrderer", "RememberIfYouCan.Tests")]

namespace RememberIfYouCan.Tests
{
    /// <summary>
    /// Runs the tests in the order they are written: they play one game, started once as Program.Main starts it.
    /// </summary>
    public class DeclarationOrderer : ITestCaseOrderer
    {
        public IEnumerable<TTestCase> OrderTestCases<TTestCase>(IEnumerable<TTestCase> testCases) where TTestCase : ITestCase
        {
            // A method's metadata token follows its place in the class, so sorting by it gives the
            // written order that the shared game state needs.
            return testCases.OrderBy(t => ((IReflectionMethodInfo)t.TestMethod.Method).MethodInfo.MetadataToken);
        }
    }

    /// <summary>
    /// Starts the program on its own thread, as a user starts it, and waits for its window.
    /// </summary>
    public class GameFixture
    {
        /// <summary>
        /// Background, so a program that never ends cannot keep the test process alive; the last
        /// test joins it to see the program end.
        /// </summary>
        public readonly Thread GameThread;
        public readonly CardGameGUI Game;

        public GameFixture()
        {
            // Runs the program's own Main through the assembly's entry point, on a thread that
            // becomes the game's UI thread.
            GameThread = new Thread(() => typeof(CardGameGUI).Assembly.EntryPoint.Invoke(null, null)) { IsBackground = true };
            // Windows Forms and its dialogs need a single-threaded apartment, and the apartment
            // state must be set before Start.
            GameThread.SetApartmentState(ApartmentState.STA);
            GameThread.Start();
            // Polls every 50 ms for up to 400 rounds, 20 s in all, until the window exists and has
            // a handle, which Invoke on it needs; if the window never appears, Game stays null or
            // without a handle.
            for (int i = 0; i < 400 && (Game == null || !Game.IsHandleCreated); i++)
            {
                Thread.Sleep(50);
                Game = Application.OpenForms.OfType<CardGameGUI>().FirstOrDefault();
            }
        }
    }

    public class GameTests : IClassFixture<GameFixture>
    {
        #region Private member variables

        /// <summary>
        /// Protected members of Control and Form, called by reflection to feed the game a mouse
        /// click or a shortcut key without real input.
        /// </summary>
        private static readonly MethodInfo sOnMouseDown = typeof(Control).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance);
        private static readonly MethodInfo sOnMouseUp = typeof(Control).GetMethod("OnMouseUp", BindingFlags.NonPublic | BindingFlags.Instance);
        private static readonly MethodInfo sProcessCmdKey = typeof(Form).GetMethod("ProcessCmdKey", BindingFlags.NonPublic | BindingFlags.Instance);
        private readonly GameFixture mFixture;
        private readonly CardGameGUI mGame;

        #endregion

        public GameTests(GameFixture fixture)
        {
            mFixture = fixture;
            mGame = fixture.Game;
        }

        #region What the players do

        [Fact]
        public void StartDealsWholeShuffledDeckFaceDown()
        {
            List<Card> cards = Cards();

            Assert.Equal("Remember If You Can", Ui(() => mGame.Text));
            // 52 different cards of 13 face values and 4 suits: each value four times, each suit thirteen times
            Assert.Equal(52, cards.Select(c => c.FaceValue + c.CardDesign).Distinct().Count());
            Assert.All(cards, c => Assert.Equal("X", c.CardLabel1.Text));
            // Four distinct tops and thirteen distinct lefts mean the cards lie in a grid of 4
            // rows by 13 columns.
            Assert.Equal(new[] { 4, 13 }, new[] { cards.Select(c => c.Top).Distinct().Count(), cards.Select(c => c.Left).Distinct().Count() });
            // The first 13 cards must not come in face-value order from A to K, which shows the
            // deck was mixed.
            Assert.NotEqual(new[] { "A", "2", "3", "4", "5", "6", "7", "8", "9", "10", "J", "Q", "K" }, cards.Take(13).Select(c => c.FaceValue));
            Assert.Equal(new[] { "Player 1: 0", "Player 2: 0" }, Scores());
        }

        [Fact]
        public void NamesAnswerReplacesEmptyAnswerKeeps()
        {
            // The program asks for both names once its window opens, and the first dialog's text
            // box holds the first player's default name.
            Form input = WaitFor("Player name");
            TextBox answer = Ui(() => input.Controls.OfType<TextBox>().Single());
            Assert.Equal("Alice", Ui(() => answer.Text));
            mGame.Invoke((MethodInvoker)(() => answer.Text = "Ann"));
            Answer("Player name", "OK");
            // Cancel returns an empty string, and the second score label keeps its default name,
            // so an empty answer changes nothing.
            Answer("Player name", "Cancel");

            Assert.Equal(new[] { "Ann: 0", "Player 2: 0" }, Scores());
        }

        [Fact]
        public void TurnMatchScoresAndStaysWrongPairPassesTurn()
        {
            List<Card> cards = Cards();
            Card first = cards[0];
            Card same = cards.First(c => c != first && c.FaceValue == first.FaceValue);
            Card[] wrong = cards.Where(c => c.FaceValue != first.FaceValue).GroupBy(c => c.FaceValue).Select(g => g.First()).Take(3).ToArray();

            ClickCard(first);
            // A second click on the same card does not make it the second card.
            ClickCard(first);
            Assert.Null(Ui(() => mGame.SecondCard));
            ClickCard(same);
            Assert.True(Ui(() => first.IsDisposed && same.IsDisposed));
            Assert.Equal(new[] { "Ann: 1", "Player 2: 0" }, Scores());
            // The bold score label marks whose turn it is: after a match, the turn stays with the
            // first player.
            Assert.True(Ui(() => Label(0).Font.Bold && !Label(1).Font.Bold));

            ClickCard(wrong[0]);
            ClickCard(wrong[1]);
            Assert.Equal(wrong[1].FaceValue + wrong[1].CardDesign, Ui(() => wrong[1].CardLabel1.Text));
            Assert.True(Ui(() => wrong[0].CardLabel1.ForeColor == Color.Red && wrong[1].CardLabel1.ForeColor == Color.Red));
            Assert.True(Ui(() => !Label(0).Font.Bold && Label(1).Font.Bold));
            // While two cards are still shown, a third click reveals nothing.
            ClickCard(wrong[2]);
            Assert.Equal("X", Ui(() => wrong[2].CardLabel1.Text));
            // The wrong pair turns back to face down in black only after a delay, so this waits up
            // to 10 s instead of checking at once.
            WaitFor(() => wrong.All(c => c.CardLabel1.Text == "X" && c.CardLabel1.ForeColor == Color.Black));
        }

        [Fact]
        public void LastPairShowsWinnerThenAsksNewGame()
        {
            // After the first match, 50 cards are left. All 25 pairs go to the second player, who
            // holds the turn, so 25 against 1 gives a 24-point lead.
            TakePairs(25);

            Assert.Equal("Player 2 wins by 24 points", MessageText("WINNER"));
            Answer("WINNER", "OK");
            Answer("New Game", "No");
            Assert.Equal(new[] { "Ann: 1", "Player 2: 25" }, Scores());
        }

        [Fact]
        public void NewGameNoKeepsGameYesDealsNewDeck()
        {
            ClickMenu("New");
            Answer("New Game", "No");
            // Answering No keeps the finished game, whose board the last pair emptied.
            Assert.Empty(Cards());

            ClickMenu("New");
            Answer("New Game", "Yes");
            // Both Cancels keep the names from before, while the scores go back to zero.
            Answer("Player name", "Cancel");
            Answer("Player name", "Cancel");
            Assert.Equal(52, Cards().Count);
            Assert.Equal(new[] { "Ann: 0", "Player 2: 0" }, Scores());
        }

        [Fact]
        public void RuleDialogShowsTheFourRules()
        {
            PressKeys(Keys.F1);
            Form rule = WaitFor("Rule");
            string rules = Ui(() => rule.Controls[0].Text);

            Assert.Equal(4, rules.Split('\n').Length);
            Assert.EndsWith("Player with highest score wins.", rules);
            mGame.Invoke((MethodInvoker)rule.Close);
        }

        [Fact]
        public void AboutDialogShowsVersionAuthorAndMail()
        {
            ClickMenu("About");
            Form about = WaitFor("About");
            string text = Ui(() => string.Join("|", about.Controls.Cast<Control>().Select(c => c.Text)));

            Assert.Contains("Remember If You Can - V1.1", text);
            Assert.Contains("Author: Sam Carter", text);
            Assert.Contains("Mail: sam.carter@mail.example", text);
            mGame.Invoke((MethodInvoker)about.Close);
        }

        #endregion

        #region Rules the game rests on

        [Fact]
        public void EqualScoresEndInATie()
        {
            // The first player takes 13 pairs, then a wrong pair hands over the turn. Waiting
            // until SecondCard is null lets those cards turn back first, since clicks made while
            // they show reveal nothing.
            TakePairs(13);
            List<Card> cards = Cards();
            ClickCard(cards[0]);
            ClickCard(cards.First(c => c.FaceValue != cards[0].FaceValue));
            WaitFor(() => mGame.SecondCard == null);
            // The second player takes the remaining 13 pairs, so 13 against 13 ends in a tie.
            TakePairs(13);

            Assert.Equal("Match tie", MessageText("TIE"));
            Answer("TIE", "OK");
            Answer("New Game", "No");
        }

        [Fact]
        public void ShortcutKeysOpenTheirMenuItems()
        {
            // Ctrl+N and Ctrl+X are handed to ProcessCmdKey as the form would see a shortcut, and
            // each must open its dialog.
            PressKeys(Keys.Control | Keys.N);
            Answer("New Game", "No");
            PressKeys(Keys.Control | Keys.X);
            Answer("Exit", "Cancel");
        }

        #endregion

        #region Exit, last: it ends the program

        [Fact]
        public void ExitCancelKeepsGameOkEndsProgram()
        {
            ClickMenu("Exit");
            Answer("Exit", "Cancel");
            Assert.False(Ui(() => mGame.IsDisposed));

            // Closing the window also asks for confirmation. BeginInvoke is used because the Exit
            // dialog is modal, and Invoke would block until that dialog closes.
            mGame.BeginInvoke((MethodInvoker)mGame.Close);
            PressButton("Exit", "OK");
            // Once OK is pressed, the program's thread must end within 10 s.
            Assert.True(mFixture.GameThread.Join(10000));
            Assert.True(mGame.IsDisposed);
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Runs the function on the game's UI thread and waits for it; Invoke returns object, hence
        /// the cast.
        /// </summary>
        private T Ui<T>(Func<T> func)
        {
            return (T)mGame.Invoke(func);
        }

        /// <summary>
        /// The score labels are the first labels among the window's controls: index 0 is the first
        /// player, 1 the second.
        /// </summary>
        private Label Label(int index)
        {
            return mGame.Controls.OfType<Label>().ElementAt(index);
        }

        private string[] Scores()
        {
            return Ui(() => new[] { Label(0).Text, Label(1).Text });
        }

        private List<Card> Cards()
        {
            return Ui(() => mGame.Controls.OfType<Card>().ToList());
        }

        private void ClickCard(Card card)
        {
            // Left button, one click, at point 5,5 inside the card.
            MouseEventArgs args = new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0);
            // Queued rather than waited on, because a click may open a modal dialog during which
            // Invoke would not return.
            mGame.BeginInvoke((MethodInvoker)(() =>
            {
                sOnMouseDown.Invoke(card, new object[] { args });
                sOnMouseUp.Invoke(card, new object[] { args });
            }));
        }

        private void TakePairs(int count)
        {
            // every face value is left an even number of times, so side by side the cards go in pairs
            List<Card> cards = Cards().OrderBy(c => c.FaceValue).ToList();
            // The clicks are queued in order and handled one after another on the UI thread, so
            // each pair is matched before the next begins.
            for (int i = 0; i < 2 * count; i++)
            {
                ClickCard(cards[i]);
            }
        }

        private void ClickMenu(string text)
        {
            // Finds the item among the drop-down items of every top menu, matching its text
            // without the ampersand that marks its access key.
            ToolStripMenuItem item = Ui(() => mGame.Controls.OfType<MenuStrip>().Single().Items.Cast<ToolStripMenuItem>()
                .SelectMany(m => m.DropDownItems.Cast<ToolStripMenuItem>()).Single(i => i.Text.Replace("&", "") == text));
            mGame.BeginInvoke((MethodInvoker)item.PerformClick);
        }

        private void PressKeys(Keys keys)
        {
            mGame.BeginInvoke((MethodInvoker)(() =>
            {
                // wParam carries only the key code, with the modifiers stripped by the KeyCode
                // mask, while the full keys including modifiers go as keyData.
                Message msg = Message.Create(mGame.Handle, 0x100, (IntPtr)(keys & Keys.KeyCode), IntPtr.Zero);
                sProcessCmdKey.Invoke(mGame, new object[] { msg, keys });
            }));
        }

        private T WaitFor<T>(Func<T> find)
        {
            // Polls 200 times at 50 ms, 10 s in all. A result equal to default(T), null for a form
            // or false for a condition, counts as not yet found.
            for (int i = 0; i < 200; i++)
            {
                T found = Ui(find);
                if (!Equals(found, default(T)))
                {
                    return found;
                }
                Thread.Sleep(50);
            }
            throw new TimeoutException("Waited 10 s in vain");
        }

        private Form WaitFor(string title)
        {
            // Takes the newest visible form with that title, so an older hidden one with the same
            // title is passed over.
            return WaitFor(() => Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Text == title && f.Visible));
        }

        private string MessageText(string title)
        {
            // Mono's message box draws its text itself and keeps it in this field
            Form box = WaitFor(title);
            return (string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box);
        }

        private Form PressButton(string title, string button)
        {
            // pressed the moment the dialog shows, Exit's OK at times left Mono's Application.Run waiting for ever
            // (never seen by hand): the dialog is given a moment to settle first
            Form dialog = WaitFor(title);
            Thread.Sleep(300);
            mGame.Invoke((MethodInvoker)(() => dialog.Controls.OfType<Button>().Single(b => b.Text == button).PerformClick()));
            return dialog;
        }

        private void Answer(string title, string button)
        {
            // waits for the dialog to go, so that the next one of the same title is not taken for it
            Form dialog = PressButton(title, button);
            WaitFor(() => !dialog.Visible);
        }

        #endregion
    }
}
