/*
 * Drives a The_Dude as a computer player by choosing a fresh command set on each Think call. Think
 * looks for the first living character among its arguments and gathers the impact rectangles of
 * its own strike states at its current place. If none touches that character's body, it walks
 * toward it; otherwise it picks a random strike. Commands exposes the result of the most recent
 * Think.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Quarrel.Characters
{
    public class The_Dude_CharacterController : IQuarrelCharacterController
    {
        private readonly Random r;
        private readonly The_Dude MySelf;
        private QuarrelCharacterCommands qcc;

        public The_Dude_CharacterController(The_Dude MySelf)
        {
            r = new Random();
            this.MySelf = MySelf;
        }

        /// <summary>
        /// Arguments that are not characters, and dead characters, are skipped. The first living
        /// character ends the loop, either by returning a choice or by break when it is out of
        /// reach but neither fully left nor fully right, which leaves the default commands.
        /// </summary>
        public void Think(params object[] a)
        {
            qcc = QuarrelCharacterCommands.Default();
            foreach (object item in a)
            {
                if (item is IQuarrelCharacter)
                {
                    IQuarrelCharacter enemy = (IQuarrelCharacter)item;
                    if (!enemy.IsDead)
                    {
                        Rectangle EnemyBody = enemy.Body;
                        Rectangle MyBody = MySelf.Body;
                        // These are the strikes this character could start from here, computed at
                        // its current position and facing whatever state it is in now.
                        BasicImpact[] imp_0_0 = MySelf.CreateImpact(The_Dude.TheDudeState.Hit_0_0.ToString());
                        BasicImpact[] imp_0_1 = MySelf.CreateImpact(The_Dude.TheDudeState.Hit_0_1.ToString());

                        BasicImpact[] imp_1_0 = MySelf.CreateImpact(The_Dude.TheDudeState.Hit_1_0.ToString());
                        BasicImpact[] imp_1_1 = MySelf.CreateImpact(The_Dude.TheDudeState.Hit_1_1.ToString());

                        BasicImpact[] imp_s_0 = MySelf.CreateImpact(The_Dude.TheDudeState.Hit_s_0.ToString());
                        BasicImpact[] imp_s_1 = MySelf.CreateImpact(The_Dude.TheDudeState.Hit_s_1.ToString());

                        // The six arrays are joined end to end, with n as the running offset where
                        // the next one is copied.
                        BasicImpact[] my_imp = new BasicImpact[imp_0_0.Length + imp_0_1.Length + imp_1_0.Length + imp_1_1.Length
                            + imp_s_0.Length + imp_s_1.Length];

                        int n = 0;

                        imp_0_0.CopyTo(my_imp, n);
                        n += imp_0_0.Length;
                        imp_0_1.CopyTo(my_imp, n);
                        n += imp_0_1.Length;

                        imp_1_0.CopyTo(my_imp, n);
                        n += imp_1_0.Length;
                        imp_1_1.CopyTo(my_imp, n);
                        n += imp_1_1.Length;

                        imp_s_0.CopyTo(my_imp, n);
                        n += imp_s_0.Length;
                        imp_s_1.CopyTo(my_imp, n);
                        n += imp_s_1.Length;

                        bool EnemyOutOfReach = true;
                        foreach (BasicImpact mu in my_imp)
                        {
                            if (mu.r.IntersectsWith(EnemyBody))
                            {
                                EnemyOutOfReach = false;
                                break;
                            }
                        }

                        if (EnemyOutOfReach)
                        {
                            // The comparisons are strict, so bodies that overlap or touch
                            // horizontally count as neither left nor right.
                            bool IsEnemyNearLeft = EnemyBody.Right < MyBody.Left;
                            bool IsEnemyNearRight = EnemyBody.Left > MyBody.Right;
                            if (IsEnemyNearLeft || IsEnemyNearRight)
                            {
                                if (IsEnemyNearLeft)
                                {
                                    qcc.Left = true;
                                    return;
                                }
                                else
                                {
                                    qcc.Right = true;
                                    return;
                                }

                            }
                            break;
                        }
                        else
                        {
                            // r.Next(4) gives 0 to 3: Action1 alone one time in four, Action2
                            // alone two in four, both one in four. The pair only yields Hit_s_0
                            // once CanHitToS holds; before that, Act takes the Action1 branch.
                            switch (r.Next(4))
                            {
                                case 0:
                                    qcc.Action1 = true;
                                    return;
                                case 1:
                                case 2:
                                    qcc.Action2 = true;
                                    return;
                                case 3:
                                    qcc.Action1 = true;
                                    qcc.Action2 = true;
                                    return;
                                default:
                                    return;
                            }
                        }
                    }
                }
            }
        }

        public QuarrelCharacterCommands Commands
        {
            get { return this.qcc; }
        }
    }
}
