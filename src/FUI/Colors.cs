/*
 * Gives named UI colors as static properties; each getter calls FColorNames.Get with a fixed name
 * on every read, so nothing is cached here and the result is whatever that lookup returns at the
 * time of the read.
 */
using UnityEngine;

namespace FUI{
    public static class Colors 
    {
        public static Color Black { get { return FColorNames.Get("Black"); } }
        public static Color White { get { return FColorNames.Get("White"); } }
        public static Color Red { get { return FColorNames.Get("Red"); } }
        public static Color Green { get { return FColorNames.Get("Green"); } }
        public static Color Blue { get { return FColorNames.Get("Blue"); } }
        
        public static Color SpindleText { get { return FColorNames.Get("SpindleText"); } }
        
        /// <summary>
        /// Buttons copies UITitle once into its static readonly cButtonForegroundColor when that
        /// class initializes, so AllocateStandardButton keeps that first value, while
        /// AllocateStandardButton2 calls this getter again on each call.
        /// </summary>
        public static Color UITitle { get { return FColorNames.Get("UITitle"); } }
        public static Color UITitleDark { get { return FColorNames.Get("UITitleDark"); } }
        public static Color UIEmphasis { get { return FColorNames.Get("UIEmphasis"); } }
        public static Color UIEmphasisDark { get { return FColorNames.Get("UIEmphasisDark"); } }
        public static Color UINormal { get { return FColorNames.Get("UINormal"); } }
        public static Color UIError { get { return FColorNames.Get("UIError"); } }
        public static Color UIBetterStat { get { return FColorNames.Get("UIBetterStat"); } }
        public static Color UIWorseStat { get { return FColorNames.Get("UIWorseStat"); } }
        public static Color UIDamage { get { return FColorNames.Get("UIDamage"); } }
        public static Color UIHeal { get { return FColorNames.Get("UIHeal"); } }
        public static Color UIDisabled { get { return FColorNames.Get("UIDisabled"); } }
        public static Color UISelf { get { return FColorNames.Get("UISelf"); } }
        public static Color UIAlly { get { return FColorNames.Get("UIAlly"); } }
        public static Color UIEnemy { get { return FColorNames.Get("UIEnemy"); } }
        public static Color LegendRed { get { return FColorNames.Get("LegendRed"); } }
    }
}
