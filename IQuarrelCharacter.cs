/*
 * Contract for a fighting character: life, drawing, acting on commands, taking hits, dying, its
 * body rectangle, producing and receiving impact arrays, velocity and a forced stand.
 */
using System.Drawing;
using Quarrel;
namespace Quarrel
{
    public interface IQuarrelCharacter
    {
        ushort TotalLife{get;}
        ushort Life{get;}
        void Draw(Graphics g);
        void Act(QuarrelCharacterCommands qcc);
        void Hit(ushort power, float HitAngle);
        void Die();
        bool IsDead{get;}
        
        Rectangle Body{get;}
        BasicImpact[] CreateImpact();
        bool FeelImpact(BasicImpact[] bis);
        
        string Name{get;}
        Point V{get;set;}
        void ForceStand(int hs);
        string ImpactsFile{get;}
    }
}
