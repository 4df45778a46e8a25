/*
 * One hit area: damage, a rectangle and a hit-direction flag.
 */
using System.Drawing;
using System.Xml.Serialization;
namespace Quarrel
{
    public struct BasicImpact
    {
        public ushort damage;
        public Rectangle r;
        public bool HitRight;
    }
}
