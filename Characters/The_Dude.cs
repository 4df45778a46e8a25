/*
 * Implements a fighting-game character as a state machine over TheDudeState, with life, facing,
 * position, velocity and a counter that gates a combined strike. Act is meant to run once per
 * tick: it advances timed states, reads the commands to choose a new state, then adds velocity to
 * position. Each state's enum name is the key for both its image in Draw and its impact rectangles
 * in CreateImpact. FeelImpact tests incoming impacts against Body and routes each hit through Hit,
 * which lowers life, sets a hurt or dead state and adds knockback. ForceStand lets outside code
 * land the character.
 */
using System;
using System.Drawing;
using Quarrel;

namespace Quarrel.Characters
{
    public class The_Dude : IQuarrelCharacter
    {
        public static string _RootDir = @"images/";
        public static string _ImpactsFile = @"images/impacts.xml";

        /// <summary>
        /// Number of Act calls in a row that must begin in a basic hit state before the combined
        /// strike is allowed; any other starting state resets the count to this value.
        /// </summary>
        private const ushort _TotalHitsToS = 5;
        private const ushort _TotalLife = 100;

        private const ushort hit_0_damage = 2;
        private const ushort hit_1_damage = 3;
        private const ushort hit_s_damage = 5;

        private const int WalkSpeed = 10;
        private const int Jump_v = 20;

        private const int FlyFromHit = 4;

        /// <summary>
        /// Each name is passed through ToString as a lookup key for images and impacts. The numeric
        /// order matters: Walk0..Walk3 and Jump_up..Jump_fire are tested as ranges, and State + 1
        /// steps through walk, Hit_1 and Fire frames.
        /// </summary>
        internal enum TheDudeState : ushort
        {
            Stand = 0,

            Walk0 = 1,
            Walk1 = 2,
            Walk2 = 3,
            Walk3 = 4,

            Hit_0_0 = 5,
            Hit_0_1 = 6,

            Hit_s_0 = 9,
            Hit_s_1 = 10,

            IsHit_0 = 11,
            IsDead = 12,
            
            Jump_up = 14,
            Jump_down = 15,
            Jump_leg = 16,
            Jump_fire = 17,

            Fire_0 = 18,
            Fire_1 = 19,
            Fire_2 = 20,

            Hit_1_0 = 21,
            Hit_1_1 = 22,
            Hit_1_2 = 23,

            IsHit_1 = 24,
        }

        private ushort _HitsToS;
        private ushort _Life;
        /// <summary>
        /// Taken once from the stand image, so Body keeps this size whatever the current pose.
        /// </summary>
        private readonly Size StandSize;
        private bool LookRight;
        private Point Position;
        private readonly QuarrelCharacterImageServer ImageServer;
        private readonly QuarrelCharacterAction_sBasicImpactsServer ImpactServer;
        /// <summary>
        /// Velocity added to Position at the end of every Act; a negative Y moves up, as a jump
        /// subtracts Jump_v.
        /// </summary>
        private Point v;
        private TheDudeState State;
        /// <summary>
        /// Allows one air strike per jump; it is set again each time a jump starts.
        /// </summary>
        private bool CanStrikeFromJump;

        private void DecreaseHitsToS()
        {
            if (_HitsToS > 0) _HitsToS--;
        }
        /// <summary>
        /// Five straight Act calls that start in Hit_0_0, Hit_0_1, Hit_1_0, Hit_1_1 or Hit_1_2 take
        /// the count from 5 to 0, which unlocks Hit_s_0.
        /// </summary>
        private bool CanHitToS { get { return _HitsToS == 0; } }
        private void InitHitsToS()
        {
            _HitsToS = _TotalHitsToS;
        }

        public ushort TotalLife
        {
            get { return _TotalLife; }
        }
         public ushort Life
        {
            get { return _Life; }
        }

        /// <summary>
        /// ImageServer must be set before StandSize is read from it. Player1 starts at (10, 300)
        /// and Player2 at (500, 300); any other PlayerNumber throws.
        /// </summary>
        public The_Dude(PlayerNumber pn)
        {
            ImageServer = QuarrelCharacterImageServer.Get(The_Dude._RootDir);
            ImpactServer = QuarrelCharacterAction_sBasicImpactsServer.Get(Name, ImpactsFile);

            StandSize = ImageServer.GetImage(TheDudeState.Stand.ToString(), true).Size;

            v = new Point(0,0);
            LookRight = true;
            _Life = _TotalLife;
            State = TheDudeState.Stand;
            InitHitsToS();
            CanStrikeFromJump = true;
            switch (pn)
            {
                case PlayerNumber.Player1:
                    Position = new Point(WalkSpeed, 300);
                    break;
                case PlayerNumber.Player2:
                    Position = new Point(500, 300);
                    break;
                default:
                    throw new ArgumentOutOfRangeException(@"Неверное значение PlayerNumber.");
            }
        }

        public string ImpactsFile
        {
            get { return The_Dude._ImpactsFile; }
        }

        public BasicImpact[] CreateImpact()
        {
            return ImpactServer.GetPositionedImpact(State.ToString(), LookRight, Position);
        }
        /// <summary>
        /// Builds impacts for a named state at the current position and facing without changing
        /// State, so the controller can test strikes it has not started.
        /// </summary>
        internal BasicImpact[] CreateImpact(string State)
        {
            return ImpactServer.GetPositionedImpact(State, LookRight, Position);
        }

        public Point V
        {
            get
            {
                return v;
            }

            set
            {
                v = value;
            }
        }

        /// <summary>
        /// Several states reuse another state's image: Fire_1 and Fire_2 draw Fire_0, Hit_1_0 draws
        /// Hit_0_0, and Hit_1_2 draws the stand image. Every other state needs an image with its
        /// own name.
        /// </summary>
        public void Draw(Graphics g)
        {
            switch (State)
            {
                case TheDudeState.Fire_1:
                case TheDudeState.Fire_2:
                    ImageServer.Draw(TheDudeState.Fire_0.ToString(), Position, g, LookRight);
                    break;
                case TheDudeState.Hit_1_0:
                    ImageServer.Draw(TheDudeState.Hit_0_0.ToString(), Position, g, LookRight);
                    break;
                case TheDudeState.Hit_1_2:
                    DrawStand(g);
                    break;
                default:
                    ImageServer.Draw(State.ToString(), Position, g, LookRight);
                    break;
            }
        }
        private void DrawStand(Graphics g)
        {
            ImageServer.Draw(TheDudeState.Stand.ToString(), Position, g, LookRight);
        }

        /// <summary>
        /// Called only when the pressed direction is opposite to the facing, so flipping LookRight
        /// turns toward it and the walk cycle restarts.
        /// </summary>
        private void BeginWalk()
        {
            LookRight = !LookRight;
            State = TheDudeState.Walk0;
        }
        /// <summary>
        /// Cycles Walk0 to Walk3 and back to Walk0; any non-walk state starts at Walk0.
        /// </summary>
        private void Walk()
        {
            if (State >= TheDudeState.Walk0 && State < TheDudeState.Walk3)
            {
                State = State + 1;
            }
            else
            {
                State = TheDudeState.Walk0;
            }
        }

        public string Name
        {
            get { return @"The Dude"; }
        }

        private bool IsJumping
        {
            get { return State >= TheDudeState.Jump_up && State <= TheDudeState.Jump_fire; }
        }

        private bool IsWalking
        {
            get { return State >= TheDudeState.Walk0 && State <= TheDudeState.Walk3; }
        }


        private bool IsHurt
        {
            get { return State == TheDudeState.IsHit_0 || State == TheDudeState.IsHit_1; }
        }

        public void Act(QuarrelCharacterCommands qcc)
        {
            qcc.Action3 = false;

            if (!IsDead)
            {
                //Состояния исчезающие со временем, стремящиеся к стоянию.
                if (State == TheDudeState.IsHit_0)
                {
                    State = TheDudeState.IsHit_1;
                }
                else if (State == TheDudeState.IsHit_1)
                {
                    State = TheDudeState.Stand;
                }
                else if (v.Y > 0)
                {
                    State = TheDudeState.Jump_down;
                }
                else if (v.Y < 0)
                {
                    State = TheDudeState.Jump_up;
                }


                // Tested on the state before this call's transitions, so the counter tracks how
                // many calls began mid-strike.
                if (State == TheDudeState.Hit_1_0
                        || State == TheDudeState.Hit_1_1
                        || State == TheDudeState.Hit_0_0
                        || State == TheDudeState.Hit_0_1
                        || State == TheDudeState.Hit_1_2)
                {
                    DecreaseHitsToS();
                }
                else
                {
                    InitHitsToS();
                }
                //Если состояние требует продолжения удара, то продолжаем наносить его.
                if (State == TheDudeState.Hit_0_0)
                {
                    State = TheDudeState.Hit_0_1;
                }
                else if (State == TheDudeState.Hit_1_0 || State == TheDudeState.Hit_1_1)
                {
                    State = State + 1;
                }
                else if (State == TheDudeState.Hit_s_0)
                {
                    State = TheDudeState.Hit_s_1;
                }
                else if (State == TheDudeState.Fire_0 || State == TheDudeState.Fire_1)
                {
                    State = State + 1;
                }
                else
                {
                    if (!IsWalking && !IsJumping && !IsHurt)
                    {
                        State = TheDudeState.Stand;
                    }

                    // Inputs are checked in priority order: Up, then Action1 with Action2, then
                    // Action1, Action2, Action3, Left and Right. Hurt states skip this block and
                    // take no input.
                    if (State == TheDudeState.Stand || IsWalking)
                    {
                        if (qcc.Up)
                        {
                            // Example: from rest v.Y becomes -20, and the next Act sees v.Y < 0
                            // and keeps Jump_up.
                            v.Y -= Jump_v;
                            State = TheDudeState.Jump_up;
                            CanStrikeFromJump = true;
                        }
                        else if (qcc.Action1 && qcc.Action2 && CanHitToS)
                        {
                            State = TheDudeState.Hit_s_0;
                        }
                        else if (qcc.Action1)
                        {
                            State = TheDudeState.Hit_0_0;
                        }
                        else if (qcc.Action2)
                        {
                            State = TheDudeState.Hit_1_0;
                        }
                        else if (qcc.Action3)
                        {
                            State = TheDudeState.Fire_0;
                        }
                        else if (qcc.Left)
                        {
                            // Each step moves 10 pixels whether it turns the character or
                            // continues the walk cycle.
                            if (LookRight)
                            {
                                BeginWalk();
                            }
                            else
                            {
                                Walk();
                            }
                            Position.X -= WalkSpeed;
                        }
                        else if (qcc.Right)
                        {
                            if (!LookRight)
                            {
                                BeginWalk();
                            }
                            else
                            {
                                Walk();
                            }
                            Position.X += WalkSpeed;
                        }
                        else
                        {
                            if (IsWalking)
                                State = TheDudeState.Stand;
                        }
                    }
                    else if (IsJumping)
                    {
                        if (qcc.Left)
                        {
                            LookRight = false;
                            Position.X -= WalkSpeed;
                        }
                        else if (qcc.Right)
                        {
                            LookRight = true;
                            Position.X += WalkSpeed;
                        }

                        // Only the plain rising or falling poses may strike, and only once per
                        // jump.
                        if (State == TheDudeState.Jump_down || State == TheDudeState.Jump_up)
                        {
                            if (CanStrikeFromJump)
                            {
                                if (qcc.Action1 || qcc.Action2)
                                {
                                    State = TheDudeState.Jump_leg;
                                    CanStrikeFromJump = false;
                                }
                                else if (qcc.Action3)
                                {
                                    State = TheDudeState.Jump_fire;
                                    CanStrikeFromJump = false;
                                }
                            }
                        }
                    }
                }
            }

            // Velocity is applied on every call, including when dead or hurt.
            Position.Y += v.Y;
            Position.X += v.X;
        }

        /// <summary>
        /// Shifts Y by hs, zeroes vertical speed and turns any jump state into Stand. Walk, hit and
        /// hurt states are left as they are.
        /// </summary>
        public void ForceStand(int hs)
        {
            Position = new Point(Position.X, Position.Y + hs);
            V = new Point(V.X, 0);
            if (State >= TheDudeState.Jump_up && State <= TheDudeState.Jump_fire)
                State = TheDudeState.Stand;
        }

        public void Hit(ushort damage, float HitAngle)
        {
            // Life must stay strictly above zero: with 5 life, damage 5 sets life to 0 and calls
            // Die, while damage 4 leaves 1 and sets IsHit_0.
            if (_Life > damage)
            {
                _Life -= damage;
                State = TheDudeState.IsHit_0;
            }
            else
            {
                _Life = 0;
                Die();
            }
            // Knockback is damage times 4 and is applied even when the hit kills. An angle of 0
            // pushes right, π pushes left, and any other angle gives none. Example: damage 3 at
            // angle 0 adds 12 to v.X.
            if (HitAngle == 0)
            {
                V = new Point(V.X + (damage * FlyFromHit), V.Y);
            }
            else if (HitAngle == Convert.ToSingle(Math.PI))
            {
                V = new Point(V.X - (damage * FlyFromHit), V.Y);
            }
        }

        public void Die()
        {
            State = TheDudeState.IsDead;
        }

        public bool IsDead
        {
            get { return State == TheDudeState.IsDead; }
        }

        /// <summary>
        /// Position is the top-left corner of the body.
        /// </summary>
        public Rectangle Body
        {
            get
            {
                return new Rectangle(Position, this.StandSize);
            }
        }

        /// <summary>
        /// Returns true if any impact rectangle touches the body, and false when already dead or
        /// when bis is empty. Each touching impact applies its own damage in array order until life
        /// reaches 0.
        /// </summary>
        public bool FeelImpact(BasicImpact[] bis)
        {
            if (IsDead) return false;
            Rectangle rect = this.Body;
            bool result = false;
            foreach (BasicImpact bi in bis)
            {
                if (rect.IntersectsWith(bi.r))
                {
                    result = true;
                    if (bi.HitRight)
                    {
                        this.Hit(bi.damage, 0);
                    }
                    else
                    {
                        this.Hit(bi.damage, Convert.ToSingle(Math.PI));
                    }
                    if (this._Life == 0) break;
                }
            }
            return result;
        }
    }
}
