/*
 * Loads and caches a character's sprite images from a root directory with L and R subfolders of
 * gif files, each named by state. An optional info.xml per side gives a drawing offset for each
 * name. Get keeps one server per root-directory string. On first creation it creates any missing L
 * and R folders, reads both info files, and mirrors each gif that exists on only one side into the
 * other folder. Images load lazily through GetImage or Draw, or all at once through LoadAvailible,
 * and stay in per-side dictionaries. Save writes one side's loaded names and offsets back to its
 * info.xml.
 */
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Xml.Serialization;
namespace Quarrel
{
    public sealed class QuarrelCharacterImageServer
    {
        const string _InfoFileName="info.xml";
        const string _LDir="L";
        const string _RDir="R";
        Dictionary<string,QuarrelCharacterImageServerImage> _R=null;
        Dictionary<string,QuarrelCharacterImageServerImage> _L=null;
        
        readonly string _RootDirectory;
        readonly string _ExtensionFilter;
        /// <summary>
        /// Null when the side has no info.xml; lookups then give every image a zero offset.
        /// </summary>
        readonly InfoEntry[] _LInfo=null;
        readonly InfoEntry[] _RInfo=null;
        
        /// <summary>
        /// Flips horizontally by sending column x to Width-x-1; with width 10, column 0 goes to 9
        /// and 9 goes to 0. The caller owns the returned bitmap.
        /// </summary>
        public static Bitmap MirrorImage(string FileIn,string FileOut)
        {
            using(Bitmap iIn=new Bitmap(FileIn))
            {
                Bitmap iOut=new Bitmap(iIn.Width, iIn.Height);
                for(int x=0;x<iIn.Width;x++)
                    for(int y=0;y<iIn.Height;y++)
                        iOut.SetPixel(iIn.Width-x-1, y, iIn.GetPixel(x,y));
                iOut.Palette=iIn.Palette;
                iOut.Save(FileOut);
                return iOut;}}
        
        public Image GetImage(string state, bool LookRight)
        {
            return GetQuarrelCharacterImageServerImage(state,LookRight).i;}
            
        private QuarrelCharacterImageServerImage GetQuarrelCharacterImageServerImage(string state, bool LookRight)
        {
            Dictionary<string,QuarrelCharacterImageServerImage> Side;
            if(LookRight) Side=_R;
            else Side=_L;
            QuarrelCharacterImageServerImage qcabi;
            // On a miss, the loader adds the image to this same dictionary, so each state reads
            // its file at most once per side. A state with no file throws from Image.FromFile.
            if(Side.ContainsKey(state)) qcabi=Side[state];
            else if(LookRight) qcabi=LoadQuarrelCharacterImageServerImage(state, _R, "R", _RInfo);
            else qcabi=LoadQuarrelCharacterImageServerImage(state, _L, "L", _LInfo);
            return qcabi;}

        public void Draw(string state, Point location, Graphics g, bool LookRight)
        {
            QuarrelCharacterImageServerImage i=GetQuarrelCharacterImageServerImage(state, LookRight);
            // The stored offset shifts the image; location (100,200) with offset (-5,10) draws at
            // (95,210).
            g.DrawImage(i.i, new Point(location.X+i.offset.X, location.Y+i.offset.Y));}
        
        private QuarrelCharacterImageServerImage LoadQuarrelCharacterImageServerImage(string state, Dictionary<string,QuarrelCharacterImageServerImage> Side, string SideDir,InfoEntry[] info)
        {
            // The root is concatenated directly, so root "data/", side "R" and state "walk" give
            // "data/R/walk.gif". The root therefore needs a trailing separator.
            string fileName=_RootDirectory+SideDir+"/"+state+"."+_ExtensionFilter;
            return LoadQuarrelCharacterImageServerImageByFileName(fileName, Side, info);}
        
        private QuarrelCharacterImageServer(string RootDirectory)
        {
            // Null, empty and nonexistent roots are rejected before any folder is created.
            if(string.IsNullOrEmpty(RootDirectory)||!Directory.Exists(RootDirectory))
                throw new System.ArgumentException("Такой папки не существует!");
            _ExtensionFilter="gif";
            _L=new Dictionary<string, QuarrelCharacterImageServerImage>();
            _R=new Dictionary<string, QuarrelCharacterImageServerImage>();
            _RootDirectory=RootDirectory;
            string RootDirectoryAdd=_RootDirectory+_LDir;
            // Creating both folders lets the later Directory.GetFiles calls run even for a fresh
            // root.
            if(!Directory.Exists(RootDirectoryAdd)) Directory.CreateDirectory(RootDirectoryAdd);
            RootDirectoryAdd=_RootDirectory+_RDir;
            if(!Directory.Exists(RootDirectoryAdd)) Directory.CreateDirectory(RootDirectoryAdd);
            _LInfo=LoadOneInfo(_RootDirectory+_LDir+"/"+_InfoFileName);
            _RInfo=LoadOneInfo(_RootDirectory+_RDir+"/"+_InfoFileName);}
            
            
        private InfoEntry[] LoadOneInfo(string file)
        {
            if(File.Exists(file))
            {
                XmlSerializer xs=new XmlSerializer(typeof(InfoEntry[]));
                using(FileStream fs=new FileStream(file, FileMode.Open, FileAccess.Read))
                    return (InfoEntry[])xs.Deserialize(fs);}
            return null;}
        
        public uint GenerateMissing()
        {
            // R is mirrored into L first, then L into R. Files made in the first pass already have
            // a counterpart in R, so the second pass skips them.
            uint n=GenerateMissingSide(_RDir, _LDir, _L);
            n+=GenerateMissingSide(_LDir, _RDir, _R);
            return n;}
            
        private uint GenerateMissingSide(string AvailibleDir, string MissingDir, Dictionary<string,QuarrelCharacterImageServerImage> MissingSide)
        {
            uint GenerationCount=0;
            string[] filesAvailible=Directory.GetFiles(_RootDirectory+AvailibleDir+"/", "*."+_ExtensionFilter);
            foreach(string availibleName in filesAvailible)
            {
                string name=Path.GetFileNameWithoutExtension(availibleName);
                string file=_RootDirectory+MissingDir+"/"+name+"."+_ExtensionFilter;
                // A name already loaded on the missing side, or already on disk, is skipped, so
                // existing files are never overwritten.
                if(!MissingSide.ContainsKey(name) && !File.Exists(file))
                {
                    // Only the saved file matters here, so the returned bitmap is disposed at
                    // once.
                    MirrorImage(availibleName, file).Dispose();
                    GenerationCount++;}}
            return GenerationCount;}
            
        private QuarrelCharacterImageServerImage LoadQuarrelCharacterImageServerImageByFileName(string filename, Dictionary<string,QuarrelCharacterImageServerImage> Side, InfoEntry[] info)
        {
            QuarrelCharacterImageServerImage qcabi=new QuarrelCharacterImageServerImage();
            qcabi.i=Image.FromFile(filename);
            qcabi.filename=filename;
            qcabi.Name=Path.GetFileNameWithoutExtension(filename);
            // When no offset entry matches, the offset defaults to (0,0).
            bool NoOffsetInfo=true;
            if(info!=null)
            {
                // The first entry with a matching name supplies the offset.
                foreach(InfoEntry inf in info)
                {
                    if(inf.name==qcabi.Name)
                    {
                        qcabi.offset=inf.offset;
                        NoOffsetInfo=false;
                        break;}}}
            if(NoOffsetInfo)
            {
                qcabi.offset=new Point(0,0);}
            // Dictionary.Add throws on a duplicate name, which is why every caller checks
            // ContainsKey first.
            Side.Add(qcabi.Name, qcabi);
            return qcabi;}
            
        private uint LoadOneAvailibleSide(Dictionary<string,QuarrelCharacterImageServerImage> Side, string SideDir,  InfoEntry[] info)
        {
            uint n=0;
            // Every gif not yet cached on the side is loaded, and the count returned covers only
            // new loads.
            string[] files=Directory.GetFiles(_RootDirectory+SideDir, "*."+_ExtensionFilter);
            foreach(string file in files)
            {
                string name=Path.GetFileNameWithoutExtension(file);
                if(!Side.ContainsKey(name))
                {
                    LoadQuarrelCharacterImageServerImageByFileName(file, Side, info);
                    n++;}}
            return n;}
            
        public uint LoadAvailible()
        {
            uint n=LoadOneAvailibleSide(_L,_LDir, _LInfo);
            n+=LoadOneAvailibleSide(_R,_RDir, _RInfo);
            return n;}
            
        /// <summary>
        /// Keys are exact strings, so "data" and "data/" would make two separate servers.
        /// </summary>
        static Dictionary<string, QuarrelCharacterImageServer> QuarrelCharacterImageServers=new Dictionary<string, QuarrelCharacterImageServer>();
        public static QuarrelCharacterImageServer Get(string RootDirectory)
        {
            if(QuarrelCharacterImageServers.ContainsKey(RootDirectory)) return QuarrelCharacterImageServers[RootDirectory];
            QuarrelCharacterImageServer qcabis=new QuarrelCharacterImageServer(RootDirectory);
            QuarrelCharacterImageServers.Add(RootDirectory, qcabis);
            // Mirroring runs only when a server is first built, while both dictionaries are still
            // empty. At that point only the File.Exists check decides what is generated.
            qcabis.GenerateMissing();
            return qcabis;}
            
        public void Save(bool SaveRight)
        {
            if(SaveRight) Save(_R, _RDir);
            else Save(_L, _LDir);}
        private void Save(Dictionary<string,QuarrelCharacterImageServerImage> Side, string SideDir)
        {
            // FileMode.Create replaces the existing info.xml. Only images loaded so far are
            // written, so entries for unloaded names are not kept.
            FileStream fs=new FileStream(_RootDirectory+SideDir+"/"+_InfoFileName, FileMode.Create, FileAccess.Write);
            XmlSerializer xs=new XmlSerializer(typeof(InfoEntry[]));
            InfoEntry[] Info=new InfoEntry[Side.Count];
            int n=0;
            foreach(QuarrelCharacterImageServerImage CharA in Side.Values)
            {
                
                InfoEntry ie = new InfoEntry
                {
                    name=CharA.Name,
                    offset=CharA.offset
                };
                Info[n]=ie;
                n++;}
                xs.Serialize(fs, Info);
                fs.Close();}
            
        /// <summary>
        /// A cached image with its source path, its name (the file name without extension) and its
        /// drawing offset.
        /// </summary>
        class QuarrelCharacterImageServerImage
        {
            public Image i;
            public string filename;
            public string Name;
            public Point offset;}
            
        /// <summary>
        /// The record serialized into info.xml, pairing an image name with its offset.
        /// </summary>
        public struct InfoEntry{public Point offset;public string name;}
    }
}
