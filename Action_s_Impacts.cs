/*
 * Holds the hit areas stored for one character state and facing.
 */
using System.Xml.Serialization;
namespace Quarrel
{
    public struct Action_s_Impacts
    {
        public bool LookRight;
        public string State;
        public BasicImpact[] BasicImpacts;
    }
}
