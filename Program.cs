/*
 * Starts a Windows Forms fighting game and runs its single window, which serves as both the menu
 * system and the fight loop. Main sets up text rendering and runs Form1. Form1 keeps the menu
 * texts of every scene in one array, each tagged with a scene id, and its key handler moves the
 * selection, switches CurrentScene and creates the fighters, their controllers and the stage as
 * choices are made. A 50 ms timer renders one bitmap per tick. In the fight scene it first runs
 * one step of thinking, hits, actions and stage logic; in the pause scene it redraws the frozen
 * fight under the pause menu; elsewhere it draws the background and the texts. The fighter,
 * controller and stage fields are shared by the key handler and the tick, so every path into the
 * fight scene must set all of them first.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Quarrel.Characters;
using System.IO;
using Quarrel.Stages;
using Quarrel.Properties;
using System.Drawing;
using System.Threading;


namespace Quarrel
{
    static class Program
    {
        /// <summary>
        /// Windows Forms expects its UI thread to be in a single-threaded COM apartment, which
        /// features such as the clipboard, drag and drop and common dialogs rely on.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // Both rendering settings must be applied before the first window is created;
            // SetCompatibleTextRenderingDefault throws if a window already exists.
            System.Windows.Forms.Application.EnableVisualStyles();
            System.Windows.Forms.Application.SetCompatibleTextRenderingDefault(false);
            // Run shows the form and pumps messages on this thread until the form closes, so the
            // timer ticks and key presses all run on this one thread.
            System.Windows.Forms.Application.Run(new Form1());
        }
    }

    /// <summary>
    /// This is the main window. CurrentScene drives the menu flow, every menu text is created once
    /// in the constructor, and each fight step runs from the timer tick.
    /// </summary>
    public class Form1 : Form
    {
        /// <summary>
        /// The values double as the ushort scene ids stored in each QuarrelText and passed to
        /// QuarrelTextHelper, so a new scene needs its own number and texts tagged with it.
        /// </summary>
        private enum SceneName : ushort
        {
            MainMenu = 0,
            FightType = 1,
            AboutAuthor = 2,
            SelectPlayer1 = 3,
            SelectPlayer2 = 4,
            SelectPlayer = 5,
            SelectCPU = 6,
            Violence = 7,
            Options = 8,
            SelectStage = 9,
            Pause = 10,
            SelectCPU1 = 11,
            SelectCPU2 = 12
        }

        /// <summary>
        /// Fighter slots, null until a selection scene fills them and set back to null by Suspend;
        /// DrawStageAndPlayers and the fight step dereference them without checks.
        /// </summary>
        private IQuarrelCharacter Player1;
        private IQuarrelCharacter Player2;
        /// <summary>
        /// The controllers produce each fighter's commands every fight tick; a slot holds either a
        /// keyboard controller or a The_Dude_CharacterController bound to that fighter.
        /// </summary>
        private IQuarrelCharacterController PlayerController1;
        private IQuarrelCharacterController PlayerController2;
        /// <summary>
        /// Holds every text of every scene in the order they are added in the constructor; the
        /// array itself never changes after construction, only the state or wording of its items.
        /// </summary>
        private readonly QuarrelText[] qts;
        /// <summary>
        /// Chosen in SelectStage just before the fight starts and cleared by Suspend.
        /// </summary>
        private IQuarrelStage Stage;

        private bool _HitAreaMode;
        /// <summary>
        /// Changing the value rewrites the label of the options item so the menu shows the current
        /// state; assigning the value it already holds does nothing, not even to the label.
        /// </summary>
        private bool HitAreaMode
        {
            get
            {
                return _HitAreaMode;
            }
            set
            {
                if (value != _HitAreaMode)
                {
                    QuarrelText qt = qts[HitAreaModeTextIndex];
                    if (value)
                    {
                        qt.t = "Hit area mode: ON";
                    }
                    else
                    {
                        qt.t = "Hit area mode: OFF";
                    }
                    _HitAreaMode = value;
                }
            }
        }

        /// <summary>
        /// Position of the hit area label inside qts, taken as l.Count just before that item is
        /// added, so it stays valid only while texts are appended in that order.
        /// </summary>
        private readonly int HitAreaModeTextIndex;
        private SceneName CurrentScene;
        /// <summary>
        /// Impact rectangles from the most recent fight tick run with hit area mode on; ticks with
        /// the mode off leave the old array in place, and Pause draws whatever it holds.
        /// </summary>
        private BasicImpact[] HitAreaModeImpacts;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Timer timer1;

        /// <summary>
        /// Builds every scene's texts, fixes the label index and starting scene, then initializes
        /// input; timer1 is enabled only at the very end.
        /// </summary>
        public Form1()
        {
            InitializeComponent();

            Player1 = null;
            Player2 = null;

            PlayerController1 = null;
            PlayerController2 = null;

            // Within a scene, the order of additions here is the numbering that the Return handler
            // switches on, so inserting or reordering texts shifts those case numbers.
            List<QuarrelText> l = new List<QuarrelText>();

            // In each scene, the text created as Selected is where the cursor starts; the
            // Decoration texts are headings placed above the choices.
            QuarrelText QTItem = new QuarrelText("FIGHT!", 30, 100, (ushort)SceneName.MainMenu, QuarrelText.QuarrelTextState.Selected);
            l.Add(QTItem);
            QTItem = new QuarrelText("OPTIONS", 30, 200, (ushort)SceneName.MainMenu, QuarrelText.QuarrelTextState.NotSelected);
            l.Add(QTItem);
            QTItem = new QuarrelText("THE AUTHOR", 30, 300, (ushort)SceneName.MainMenu, QuarrelText.QuarrelTextState.NotSelected);
            l.Add(QTItem);
            QTItem = new QuarrelText("QUIT", 30, 400, (ushort)SceneName.MainMenu, QuarrelText.QuarrelTextState.NotSelected);
            l.Add(QTItem);
            QTItem = new QuarrelText("PLAYER VS PLAYER", 30, 100, (ushort)SceneName.FightType, QuarrelText.QuarrelTextState.Selected);
            l.Add(QTItem);
            QTItem = new QuarrelText("PLAYER VS CPU", 30, 200, (ushort)SceneName.FightType, QuarrelText.QuarrelTextState.NotSelected);
            l.Add(QTItem);
            QTItem = new QuarrelText("CPU VS CPU", 30, 300, (ushort)SceneName.FightType, QuarrelText.QuarrelTextState.NotSelected);
            l.Add(QTItem);
            QTItem = new QuarrelText("GO BACK", 30, 400, (ushort)SceneName.FightType, QuarrelText.QuarrelTextState.NotSelected);
            l.Add(QTItem);
            QTItem = new QuarrelText("The author is Fenvelix.", 30, 100, (ushort)SceneName.AboutAuthor, QuarrelText.QuarrelTextState.Decoration);
            l.Add(QTItem);
            QTItem = new QuarrelText("GO BACK", 30, 200, (ushort)SceneName.AboutAuthor, QuarrelText.QuarrelTextState.Selected);
            l.Add(QTItem);
            QTItem = new QuarrelText("Player #1! Select your character!", 30, 100, (ushort)SceneName.SelectPlayer1, QuarrelText.QuarrelTextState.Decoration);
            l.Add(QTItem);
            QTItem = new QuarrelText("Random", 30, 200, (ushort)SceneName.SelectPlayer1, QuarrelText.QuarrelTextState.Selected);
            l.Add(QTItem);
            QTItem = new QuarrelText("The Dude", 30, 300, (ushort)SceneName.SelectPlayer1, QuarrelText.QuarrelTextState.NotSelected);
            l.Add(QTItem);
            QTItem = new QuarrelText("GO BACK", 30, 400, (ushort)SceneName.SelectPlayer1, QuarrelText.QuarrelTextState.NotSelected);
            l.Add(QTItem);
            QTItem = new QuarrelText("Player #2! Select your character!", 30, 100, (ushort)SceneName.SelectPlayer2, QuarrelText.QuarrelTextState.Decoration);
            l.Add(QTItem);
            QTItem = new QuarrelText("Random", 30, 200, (ushort)SceneName.SelectPlayer2, QuarrelText.QuarrelTextState.Selected);
            l.Add(QTItem);
            QTItem = new QuarrelText("The Dude", 30, 300, (ushort)SceneName.SelectPlayer2, QuarrelText.QuarrelTextState.NotSelected);
            l.Add(QTItem);
            QTItem = new QuarrelText("GO BACK", 30, 400, (ushort)SceneName.SelectPlayer2, QuarrelText.QuarrelTextState.NotSelected);
            l.Add(QTItem);
            QTItem = new QuarrelText("Select your character!", 30, 100, (ushort)SceneName.SelectPlayer, QuarrelText.QuarrelTextState.Decoration);
            l.Add(QTItem);
            QTItem = new QuarrelText("Random", 30, 200, (ushort)SceneName.SelectPlayer, QuarrelText.QuarrelTextState.Selected);
            l.Add(QTItem);
            QTItem = new QuarrelText("The Dude", 30, 300, (ushort)SceneName.SelectPlayer, QuarrelText.QuarrelTextState.NotSelected);
            l.Add(QTItem);
            QTItem = new QuarrelText("GO BACK", 30, 400, (ushort)SceneName.SelectPlayer, QuarrelText.QuarrelTextState.NotSelected);
            l.Add(QTItem);
            QTItem = new QuarrelText("Select computer player character!", 30, 100, (ushort)SceneName.SelectCPU, QuarrelText.QuarrelTextState.Decoration);
            l.Add(QTItem);
            QTItem = new QuarrelText("Random", 30, 200, (ushort)SceneName.SelectCPU, QuarrelText.QuarrelTextState.Selected);
            l.Add(QTItem);
            QTItem = new QuarrelText("The Dude", 30, 300, (ushort)SceneName.SelectCPU, QuarrelText.QuarrelTextState.NotSelected);
            l.Add(QTItem);
            QTItem = new QuarrelText("GO BACK", 30, 400, (ushort)SceneName.SelectCPU, QuarrelText.QuarrelTextState.NotSelected);
            l.Add(QTItem);
            QTItem = new QuarrelText("A violent scene.", 30, 400, (ushort)SceneName.Violence, QuarrelText.QuarrelTextState.Decoration);
            l.Add(QTItem);

            QTItem = new QuarrelText("OPTIONS", 30, 100, (ushort)SceneName.Options, QuarrelText.QuarrelTextState.Decoration);
            l.Add(QTItem);

            HitAreaModeTextIndex = l.Count;
            // Created with an empty label; the HitAreaMode assignments below write its real text.
            QTItem = new QuarrelText("", 30, 200, (ushort)SceneName.Options, QuarrelText.QuarrelTextState.Selected);
            l.Add(QTItem);
            QTItem = new QuarrelText("BACK", 30, 300, (ushort)SceneName.Options, QuarrelText.QuarrelTextState.NotSelected);
            l.Add(QTItem);

            QTItem = new QuarrelText("Select stage!", 30, 100, (ushort)SceneName.SelectStage, QuarrelText.QuarrelTextState.Decoration);
            l.Add(QTItem);
            QTItem = new QuarrelText("Random", 30, 200, (ushort)SceneName.SelectStage, QuarrelText.QuarrelTextState.Selected);
            l.Add(QTItem);
            QTItem = new QuarrelText("City", 30, 300, (ushort)SceneName.SelectStage, QuarrelText.QuarrelTextState.NotSelected);
            l.Add(QTItem);
            QTItem = new QuarrelText("GO BACK", 30, 400, (ushort)SceneName.SelectStage, QuarrelText.QuarrelTextState.NotSelected);
            l.Add(QTItem);

            QTItem = new QuarrelText("GAME PAUSED.", 30, 100, (ushort)SceneName.Pause, QuarrelText.QuarrelTextState.Decoration);
            l.Add(QTItem);
            QTItem = new QuarrelText("RESUME", 30, 200, (ushort)SceneName.Pause, QuarrelText.QuarrelTextState.Selected);
            l.Add(QTItem);
            QTItem = new QuarrelText("SUSPEND", 30, 300, (ushort)SceneName.Pause, QuarrelText.QuarrelTextState.NotSelected);
            l.Add(QTItem);

            QTItem = new QuarrelText("Select cpu character #1!", 30, 100, (ushort)SceneName.SelectCPU1, QuarrelText.QuarrelTextState.Decoration);
            l.Add(QTItem);
            QTItem = new QuarrelText("Random", 30, 200, (ushort)SceneName.SelectCPU1, QuarrelText.QuarrelTextState.Selected);
            l.Add(QTItem);
            QTItem = new QuarrelText("The Dude", 30, 300, (ushort)SceneName.SelectCPU1, QuarrelText.QuarrelTextState.NotSelected);
            l.Add(QTItem);
            QTItem = new QuarrelText("GO BACK", 30, 400, (ushort)SceneName.SelectCPU1, QuarrelText.QuarrelTextState.NotSelected);
            l.Add(QTItem);

            QTItem = new QuarrelText("Select cpu character #2!", 30, 100, (ushort)SceneName.SelectCPU2, QuarrelText.QuarrelTextState.Decoration);
            l.Add(QTItem);
            QTItem = new QuarrelText("Random", 30, 200, (ushort)SceneName.SelectCPU2, QuarrelText.QuarrelTextState.Selected);
            l.Add(QTItem);
            QTItem = new QuarrelText("The Dude", 30, 300, (ushort)SceneName.SelectCPU2, QuarrelText.QuarrelTextState.NotSelected);
            l.Add(QTItem);
            QTItem = new QuarrelText("GO BACK", 30, 400, (ushort)SceneName.SelectCPU2, QuarrelText.QuarrelTextState.NotSelected);
            l.Add(QTItem);

            // ToArray keeps list order, so HitAreaModeTextIndex points at the same item in qts.
            qts = l.ToArray();

            CurrentScene = SceneName.MainMenu;

            // _HitAreaMode starts false and the setter ignores unchanged values, so assigning
            // false directly would leave the label empty. Going to true and back forces the OFF
            // text to be written.
            HitAreaMode = true;
            HitAreaMode = false;

            // An empty array, not null, so DrawStageAndPlayers can loop over it before any impacts
            // have been stored.
            HitAreaModeImpacts = new BasicImpact[0];

            // Input setup gets the form itself and runs after all menu state exists but before the
            // timer starts.
            HumanQuarrelCharacterController.InitInputDevice(this);

            // The timer is enabled last, after every field the tick reads has been set.
            timer1.Enabled = true;
        }

        private void timer1_Tick(object sender, EventArgs e)
        {
            // Each tick builds one frame. Setting pictureBox1.Image repaints the picture box, so
            // the frame must not be built from its Paint event, or every paint would queue the next.
            DrawFrame();
        }

        /// <summary>
        /// Shared by the fight and pause scenes; it needs Stage, Player1 and Player2 to be
        /// non-null. Layers are drawn in order: stage, fighters, life bars, then hit areas on top.
        /// </summary>
        private void DrawStageAndPlayers(Graphics g)
        {
            // The stage gets the picture box size, which the fixed window border keeps at the
            // designer's 632 by 453 client area.
            Stage.Draw(g, pictureBox1.Width, pictureBox1.Height);

            Player1.Draw(g);
            Player2.Draw(g);

            Rectangle[] LifeLines = new Rectangle[2];
            // Bar width in pixels is the life fraction times 100; the float casts keep the
            // fraction. Example: Life 75 of TotalLife 100 gives 0.75 * 100 = 75 px, starting at x
            // = 10.
            LifeLines[0] = new Rectangle(10, 10, Convert.ToInt32((float)Player1.Life / (float)Player1.TotalLife * 100), 20);
            int w = Convert.ToInt32((float)Player2.Life / (float)Player2.TotalLife * 100);
            // Player2's bar is right-aligned so it ends at x = 600; with w = 75 it starts at 525.
            // A full bar covers 500 to 600.
            LifeLines[1] = new Rectangle(600 - w, 10, w, 20);
            g.FillRectangles(Brushes.Red, LifeLines);

            // The rectangles come from HitAreaModeImpacts, so switching the mode on mid-fight
            // shows them only once a fight tick has refreshed the array.
            if (HitAreaMode)
            {
                foreach (BasicImpact bi in HitAreaModeImpacts)
                {
                    g.FillRectangle(Brushes.Green, bi.r);
                }
            }
        }

        private void DrawFrame()
        {
            // Each tick produces a new bitmap that becomes pictureBox1.Image. The screenshot key
            // saves that image, so a screenshot holds the last frame built here.
            Bitmap b = new Bitmap(pictureBox1.Width, pictureBox1.Height);
            // All drawing for this frame goes through g onto the off-screen bitmap b, which
            // becomes visible only when it is assigned to the picture box.
            Graphics g = Graphics.FromImage(b);

            // The fight logic runs here, once per timer tick, which is about 20 steps per second
            // with the 50 ms timer. A repaint, such as the window being uncovered, only shows the
            // last frame again.
            switch (CurrentScene)
            {
                // One fight step. Both controllers think, both fighters create their impacts, each
                // feels the other's, both act, then the stage acts. Impacts are built before
                // either side reacts or moves, so neither fighter's reaction this tick changes
                // what the other one is hit by.
                case SceneName.Violence:
                {
                    // Each controller is given the opposing fighter, so its decision can depend on
                    // where the opponent is.
                    PlayerController1.Think(Player2);
                    PlayerController2.Think(Player1);

                    // Commands are read only after both controllers have thought, and are applied
                    // later in Act.
                    QuarrelCharacterCommands p1c = PlayerController1.Commands;
                    QuarrelCharacterCommands p2c = PlayerController2.Commands;

                    BasicImpact[] MyImpact = Player1.CreateImpact();
                    BasicImpact[] OtherImpact = Player2.CreateImpact();

                    // Player1's impacts fill the front of the combined array and Player2's follow
                    // at offset MyImpact.Length; for example, 2 and 3 impacts give a 5-slot array
                    // with Player2's in slots 2 to 4.
                    if (HitAreaMode)
                    {
                        HitAreaModeImpacts = new BasicImpact[MyImpact.Length + OtherImpact.Length];
                        MyImpact.CopyTo(HitAreaModeImpacts, 0);
                        OtherImpact.CopyTo(HitAreaModeImpacts, MyImpact.Length);
                    }

                    // The calls are crossed: each fighter feels only the impacts its opponent
                    // produced.
                    Player1.FeelImpact(OtherImpact);
                    Player2.FeelImpact(MyImpact);

                    Player1.Act(p1c);
                    Player2.Act(p2c);

                    // The stage acts after both fighters have moved, so it sees their positions
                    // for this tick.
                    Stage.Act(Player1, Player2);

                    DrawStageAndPlayers(g);

                    break;
                }
                // No controller, impact or Act call runs here, so the fight stays frozen while the
                // last positions are redrawn under the pause texts.
                case SceneName.Pause:
                {
                    DrawStageAndPlayers(g);
                    foreach (QuarrelText qt in qts)
                    {
                        qt.Draw(g, (ushort)CurrentScene);
                    }
                    break;
                }
                // Every menu scene draws the background resource at its native size from the
                // top-left corner, then offers each text the current scene id.
                default:
                {
                    Rectangle backrect = new Rectangle(new Point(0, 0), Resources.back.Size);
                    g.DrawImage(Resources.back, backrect);
                    foreach (QuarrelText qt in qts)
                    {
                        qt.Draw(g, (ushort)CurrentScene);
                    }
                    break;
                }
            }

            // The last frame is freed once it is replaced, and the Graphics once the frame is done.
            g.Dispose();
            Image last = pictureBox1.Image;
            pictureBox1.Image = b;
            last?.Dispose();
        }

        /// <summary>
        /// All menu navigation and scene changes happen here, on the UI thread between timer ticks,
        /// so the tick never sees a half-made change.
        /// </summary>
        private void Form1_KeyDown(object sender, KeyEventArgs e)
        {
            // KeyData includes modifier keys, so a key pressed together with Shift, Ctrl or Alt
            // matches none of these cases and is ignored.
            switch (e.KeyData)
            {
                case Keys.Return:
                    {
                        // A null result means the scene has no item to act on, and Return is then
                        // ignored.
                        ushort? selected = QuarrelTextHelper.GetSelected(qts, (ushort)CurrentScene);
                        if (!selected.HasValue)
                        {
                            return;
                        }

                        switch (CurrentScene)
                        {
                            // Case numbers are positions among the scene's texts in constructor
                            // order, with headings counted; this menu has no heading, so FIGHT! is
                            // 0 and QUIT is 3.
                            case SceneName.MainMenu:
                            {
                                switch (selected.Value)
                                {
                                    case 0:
                                        CurrentScene = SceneName.FightType;
                                        break;
                                    case 1:
                                        CurrentScene = SceneName.Options;
                                        break;
                                    case 2:
                                        CurrentScene = SceneName.AboutAuthor;
                                        break;
                                    case 3:
                                        // Closing the main form ends Application.Run, and with it
                                        // the program.
                                        this.Close();
                                        break;
                                    default:
                                        break;
                                }
                                break;
                            }
                            case SceneName.FightType:
                            {
                                switch (selected.Value)
                                {
                                    case 0:
                                        CurrentScene = SceneName.SelectPlayer1;
                                        break;
                                    case 1:
                                        CurrentScene = SceneName.SelectPlayer;
                                        break;
                                    case 2:
                                        CurrentScene = SceneName.SelectCPU1;
                                        break;
                                    case 3:
                                        CurrentScene = SceneName.MainMenu;
                                        break;
                                    default:
                                        break;
                                }
                                break;
                            }
                            // The heading sits at position 0, so GO BACK is 1.
                            case SceneName.AboutAuthor:
                            {
                                switch (selected.Value)
                                {
                                    case 1:
                                        CurrentScene = SceneName.MainMenu;
                                        break;
                                    default:
                                        break;
                                }
                                break;
                            }
                            case SceneName.SelectPlayer1:
                            {
                                switch (selected.Value)
                                {
                                    // Position 0 is the heading, so Random is 1, The Dude 2 and GO
                                    // BACK 3; the later selection scenes use the same layout.
                                    case 1:
                                        // The out argument assigns Player1 directly, and the
                                        // helper also installs the keyboard controller for slot 1.
                                        SetRandomPlayer(out Player1, PlayerNumber.Player1);
                                        CurrentScene = SceneName.SelectPlayer2;
                                        break;
                                    case 2:
                                        Player1 = new Characters.The_Dude(PlayerNumber.Player1);
                                        // Player1 always uses the Player1 keyboard settings,
                                        // whether it is picked in player-versus-player or
                                        // player-versus-computer mode.
                                        PlayerController1 = HumanQuarrelCharacterController.GetHumanQuarrelCharacterController(HumanQuarrelCharacterController.KeyBoardSettings.Player1);
                                        CurrentScene = SceneName.SelectPlayer2;
                                        break;
                                    case 3:
                                        CurrentScene = SceneName.FightType;
                                        break;
                                    default:
                                        break;
                                }
                                break;
                            }
                            case SceneName.SelectPlayer2:
                            {
                                switch (selected.Value)
                                {
                                    case 1:
                                        SetRandomPlayer(out Player2, PlayerNumber.Player2);
                                        CurrentScene = SceneName.SelectStage;
                                        break;
                                    case 2:
                                        Player2 = new Characters.The_Dude(PlayerNumber.Player2);
                                        PlayerController2 = HumanQuarrelCharacterController.GetHumanQuarrelCharacterController(HumanQuarrelCharacterController.KeyBoardSettings.Player2);
                                        CurrentScene = SceneName.SelectStage;
                                        break;
                                    case 3:
                                        CurrentScene = SceneName.SelectPlayer1;
                                        break;
                                    default:
                                        break;
                                }
                                break;
                            }
                            case SceneName.SelectPlayer:
                            {
                                switch (selected.Value)
                                {
                                    case 1:
                                        SetRandomPlayer(out Player1, PlayerNumber.Player1);
                                        CurrentScene = SceneName.SelectCPU;
                                        break;
                                    case 2:
                                        Player1 = new Characters.The_Dude(PlayerNumber.Player1);
                                        PlayerController1 = HumanQuarrelCharacterController.GetHumanQuarrelCharacterController(HumanQuarrelCharacterController.KeyBoardSettings.Player1);
                                        CurrentScene = SceneName.SelectCPU;
                                        break;
                                    case 3:
                                        CurrentScene = SceneName.FightType;
                                        break;
                                    default:
                                        break;
                                }
                                break;
                            }
                            // Player1 is already set to a human here; this scene fills slot 2 with
                            // a computer-controlled fighter.
                            case SceneName.SelectCPU:
                            {
                                switch (selected.Value)
                                {
                                    case 1:
                                        SetRandomPlayerForCPU2();
                                        CurrentScene = SceneName.SelectStage;
                                        break;
                                    case 2:
                                        // The concrete The_Dude is kept in a local so the computer
                                        // controller can be bound to that exact fighter.
                                        Characters.The_Dude td = new Characters.The_Dude(PlayerNumber.Player2);
                                        Player2 = td;
                                        PlayerController2 = new The_Dude_CharacterController(td);
                                        CurrentScene = SceneName.SelectStage;
                                        break;
                                    case 3:
                                        CurrentScene = SceneName.SelectPlayer;
                                        break;
                                    default:
                                        break;
                                }
                                break;
                            }
                            // Computer-only fights fill slot 1 with a computer fighter first, then
                            // continue to SelectCPU2 for slot 2.
                            case SceneName.SelectCPU1:
                            {
                                switch (selected.Value)
                                {
                                    case 1:
                                        SetRandomPlayerForCPU1();
                                        CurrentScene = SceneName.SelectCPU2;
                                        break;
                                    case 2:
                                        Characters.The_Dude td = new Characters.The_Dude(PlayerNumber.Player1);
                                        Player1 = td;
                                        PlayerController1 = new The_Dude_CharacterController(td);
                                        CurrentScene = SceneName.SelectCPU2;
                                        break;
                                    case 3:
                                        CurrentScene = SceneName.FightType;
                                        break;
                                    default:
                                        break;
                                }
                                break;
                            }
                            case SceneName.SelectCPU2:
                            {
                                switch (selected.Value)
                                {
                                    case 1:
                                        SetRandomPlayerForCPU2();
                                        CurrentScene = SceneName.SelectStage;
                                        break;
                                    case 2:
                                        Characters.The_Dude td = new Characters.The_Dude(PlayerNumber.Player2);
                                        Player2 = td;
                                        PlayerController2 = new The_Dude_CharacterController(td);
                                        CurrentScene = SceneName.SelectStage;
                                        break;
                                    case 3:
                                        CurrentScene = SceneName.SelectCPU1;
                                        break;
                                    default:
                                        break;
                                }
                                break;
                            }
                            case SceneName.SelectStage:
                            {
                                switch (selected.Value)
                                {
                                    case 1:
                                    case 2:
                                        // Random and City both build a City stage and start the
                                        // fight. Every path into this scene has already set both
                                        // fighters and both controllers, which the next tick
                                        // relies on.
                                        Stage = new City();
                                        CurrentScene = SceneName.Violence;
                                        break;
                                    case 3:
                                        // Going back depends on the controllers: a human Player2
                                        // returns to SelectPlayer2, a human Player1 against the
                                        // computer to SelectCPU, and two computers to SelectCPU2.
                                        if (PlayerController2 is HumanQuarrelCharacterController)
                                        {
                                            CurrentScene = SceneName.SelectPlayer2;
                                            break;
                                        }
                                        CurrentScene = PlayerController1 is HumanQuarrelCharacterController ? SceneName.SelectCPU : SceneName.SelectCPU2;
                                        break;
                                    default:
                                        break;
                                }
                                break;
                            }
                            case SceneName.Pause:
                            {
                                switch (selected.Value)
                                {
                                    case 1:
                                        // Resuming leaves all fight state untouched, so the next
                                        // tick carries on from the frozen step.
                                        CurrentScene = SceneName.Violence;
                                        break;
                                    // Suspend discards the fight and nulls the fighters, stage and
                                    // controllers. The tick reads them only in Violence and Pause,
                                    // and Violence is entered again only through SelectStage after
                                    // new characters are chosen.
                                    case 2:
                                        CurrentScene = SceneName.FightType;
                                        Player1 = null;
                                        Player2 = null;
                                        Stage = null;
                                        PlayerController1 = null;
                                        PlayerController2 = null;
                                        break;
                                    default:
                                        break;
                                }
                                break;
                            }
                            case SceneName.Options:
                            {
                                switch (selected.Value)
                                {
                                    case 1:
                                    {
                                        // Toggling stays in the Options scene; the setter updates
                                        // the label shown in the next frame.
                                        HitAreaMode = !HitAreaMode;
                                        break;
                                    }
                                    case 2:
                                    {
                                        CurrentScene = SceneName.MainMenu;
                                        break;
                                    }
                                    default:
                                    {
                                        // Options throws for any position other than 1 or 2, while
                                        // the other scenes ignore unknown positions.
                                        throw new ApplicationException("Такого варианта быть не может!");
                                    }
                                }
                                break;
                            }
                            default:
                            {
                                break;
                            }
                        }
                        break;
                    }
                // Escape only switches between the fight and the pause menu; in every other scene
                // it does nothing.
                case Keys.Escape:
                    {
                        if (CurrentScene == SceneName.Violence)
                        {
                            CurrentScene = SceneName.Pause;
                        }
                        else if (CurrentScene == SceneName.Pause)
                        {
                            CurrentScene = SceneName.Violence;
                        }
                        break;
                    }
                case Keys.Down:
                    {
                        // Up and Down move the selection only among the texts of the current
                        // scene.
                        QuarrelTextHelper.MoveDown(qts, (ushort)CurrentScene);
                        break;
                    }
                case Keys.Up:
                    {
                        QuarrelTextHelper.MoveUp(qts, (ushort)CurrentScene);
                        break;
                    }
                // Saves the image currently shown, which is the last bitmap DrawFrame assigned.
                case Keys.Snapshot:
                case Keys.P:
                    {
                        Image ScreenSnapshot = this.pictureBox1.Image;
                        // The relative path resolves against the process's current directory,
                        // which is not always the executable's folder.
                        if (Directory.Exists("screenshots") == false)
                        {
                            Directory.CreateDirectory("screenshots");
                        }
                        // GetRandomFileName returns a random name with a random extension; the
                        // extension is dropped and .png is appended, so each screenshot gets a new
                        // name.
                        string name = Path.GetRandomFileName();
                        ScreenSnapshot.Save("screenshots/" + Path.GetFileNameWithoutExtension(name) + ".png");
                        break;
                    }
                default:
                    {
                        break;
                    }
            }
        }

        /// <summary>
        /// Always builds a The_Dude for slot pn and installs that slot's keyboard controller; any
        /// value of pn other than Player1 or Player2 throws, with the character already assigned.
        /// </summary>
        private void SetRandomPlayer(out IQuarrelCharacter iQuarrelCharacter, PlayerNumber pn)
        {
            iQuarrelCharacter = new Characters.The_Dude(pn);
            switch (pn)
            {
                case PlayerNumber.Player1:
                    this.PlayerController1 = HumanQuarrelCharacterController.GetHumanQuarrelCharacterController(HumanQuarrelCharacterController.KeyBoardSettings.Player1);
                    break;
                case PlayerNumber.Player2:
                    this.PlayerController2 = HumanQuarrelCharacterController.GetHumanQuarrelCharacterController(HumanQuarrelCharacterController.KeyBoardSettings.Player2);
                    break;
                default:
                    {
                        throw new ArgumentOutOfRangeException("Неверное значение pn.", "pn");
                    }
            }
        }

        /// <summary>
        /// SetRandomPlayer installs a keyboard controller first, and this replaces it with a
        /// computer one. The cast holds because SetRandomPlayer always creates a The_Dude; it would
        /// throw if that ever changed.
        /// </summary>
        private void SetRandomPlayerForCPU2()
        {
            SetRandomPlayer(out Player2, PlayerNumber.Player2);
            this.PlayerController2 = new The_Dude_CharacterController((Characters.The_Dude)Player2);
        }

        /// <summary>
        /// Same as the slot 2 version, but for Player1 and PlayerController1, used when the
        /// computer fights itself.
        /// </summary>
        private void SetRandomPlayerForCPU1()
        {
            SetRandomPlayer(out Player1, PlayerNumber.Player1);
            this.PlayerController1 = new The_Dude_CharacterController((Characters.The_Dude)Player1);
        }

        /// <summary>
        /// timer1 was created inside components, so disposing the container also stops and frees
        /// the timer before the base form is torn down.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the controls. The picture box fills the fixed-size client area, the timer ticks
        /// every 50 ms into timer1_Tick, and since the picture box cannot take focus, key presses
        /// reach the form's KeyDown handler.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // pictureBox1
            // 
            this.pictureBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pictureBox1.Location = new System.Drawing.Point(0, 0);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(632, 453);
            this.pictureBox1.TabIndex = 0;
            this.pictureBox1.TabStop = false;
            // 
            // timer1
            // 
            this.timer1.Interval = 50;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(632, 453);
            this.Controls.Add(this.pictureBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "Form1";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Quarrel";
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Form1_KeyDown);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
