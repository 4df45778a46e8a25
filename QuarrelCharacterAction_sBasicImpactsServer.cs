/*
 * Loads an XML array of Action_s_Impacts from a file and looks up the hit areas for a state and
 * facing, optionally shifted to a point. Instances live in a static list keyed by the Player
 * string. The first Get for a player reads the file. Later calls for that player return the cached
 * instance and ignore their ImpactsFile argument.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Xml.Serialization;

namespace Quarrel
{
    public class QuarrelCharacterAction_sBasicImpactsServer
    {
        readonly string Player;
        readonly Action_s_Impacts[] Impacts;

        private QuarrelCharacterAction_sBasicImpactsServer(string Player, string ImpactsFile)
        {
            this.Player=Player;
            // A missing file fails here with ArgumentException, before any XmlSerializer work.
            if(!File.Exists(ImpactsFile))throw new ArgumentException("Файл \""+ImpactsFile+"\" не существует.");
            using(FileStream fs=new FileStream(ImpactsFile,FileMode.Open,FileAccess.Read))
            {
                XmlSerializer xs=new XmlSerializer(typeof(Action_s_Impacts[]));
                // The whole array is read once and kept for the lifetime of the instance.
                Impacts=(Action_s_Impacts[])xs.Deserialize(fs);}}
            
        public BasicImpact[] GetPositionedImpact(string State, bool LookRight, Point p)
        {
            BasicImpact[] bia=GetImpact(State, LookRight);
            BasicImpact[] Positioned=new BasicImpact[bia.Length];
            // Only the rectangle position moves; damage, HitRight, width and height carry over
            // unchanged. For example, r (10,20,30,40) with p (100,50) becomes (110,70,30,40).
            for(uint i=0;i<bia.Length;i++)
            {
                // BasicImpact is a struct, so bi is a copy and the cached array returned by
                // GetImpact is left unshifted.
                BasicImpact bi=bia[i];
                bi.r=new Rectangle(bi.r.Left+p.X, bi.r.Top+p.Y, bi.r.Width, bi.r.Height);
                Positioned[i]=bi;}
            return Positioned;}
                
        /// <summary>
        /// The first entry matching both State and LookRight wins; no match, or an entry without
        /// hit areas, yields an empty array, never null.
        /// </summary>
        public BasicImpact[] GetImpact(string State, bool LookRight)
        {
            foreach(Action_s_Impacts ai in Impacts)
                if(ai.LookRight==LookRight&&ai.State==State)
                    return ai.BasicImpacts??new BasicImpact[0];
            return new BasicImpact[0];}
        
        /// <summary>
        /// Lookups are a linear search by Player, and Get adds a player only after failing to find
        /// it, so each Player string appears at most once.
        /// </summary>
        static List<QuarrelCharacterAction_sBasicImpactsServer> QuarrelCharacterAction_sBasicImpactsServers=new List<QuarrelCharacterAction_sBasicImpactsServer>();
        public static QuarrelCharacterAction_sBasicImpactsServer Get(string Player, string ImpactsFile)
        {
            // Matching uses Player alone, so a different ImpactsFile for a known player is never
            // read.
            foreach(QuarrelCharacterAction_sBasicImpactsServer qcabisi in QuarrelCharacterAction_sBasicImpactsServers)
                if(qcabisi.Player==Player)
                    return qcabisi;
            QuarrelCharacterAction_sBasicImpactsServer qcabis=new QuarrelCharacterAction_sBasicImpactsServer(Player, ImpactsFile);
            QuarrelCharacterAction_sBasicImpactsServers.Add(qcabis);
            return qcabis;}
    }
}
