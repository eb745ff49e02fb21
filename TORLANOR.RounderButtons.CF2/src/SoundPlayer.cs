namespace TORLANOR.RounderButtons.CF2
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Clase estática que contiene funciones
    /// relacionadas con el sonido para el end-user.
    /// </summary>
    public class SoundPlayer
    {
        #region DllImport

        /// <summary>
        /// Reproduce un sonido del sistema operativo.
        /// </summary>
        [DllImport("CoreDll.dll", SetLastError=true)]
        public static extern bool PlaySound(String szSound, IntPtr hMod, PlaySoundFlags flags);

        #endregion

        #region Enumeration list

        /// <summary>
        /// Lista de posibles sonidos a reproducir.
        /// </summary>
        [Flags]
        public enum PlaySoundFlags { 
             /// <summary>
             /// SND_SYNC is zero, so it sets no bit and is what you get when no other flag is
             /// given; the call then waits until the sound finishes.
             /// </summary>
             SND_SYNC = 0
            ,SND_ASYNC = 1
            ,SND_NODEFAULT = 2
            ,SND_LOOP = 8
            ,SND_NOSTOP = 16
            ,SND_NOWAIT = 0x00002000
            ,SND_FILENAME = 0x00020000
            ,SND_RESOURCE = 0x00040004
        }   //enum PlaySoundFlags

        /// <summary>
        /// Enumeracion que contiene todos los mapeos hacia sonidos incluidos con 
        /// el sistema operativo Windows CE 4.2, PocketPC 2002 y versiones superiores.
        /// </summary>
        public enum Sounds { 
              /// <summary>
              /// Each value is the index of its name in SoundNames, so adding or reordering a
              /// member means changing both lists in the same order.
              /// </summary>
              Alarm1    = 0
            , Alarm2    = 1
            , Alarm3    = 2
            , Alarm4    = 3
            , Default   = 4
            , Hwandsw   = 5
            , Infbeg    = 6
            , Infend    = 7
            , Loudest   = 8
            , Lowbatt   = 9
            , MenuPop   = 10
            , Msgbox    = 11
            , Notify    = 12
            , Online    = 13
            , Quietest  = 14
            , RecEnd    = 15
            , Type      = 16
            , Voicbeep  = 17
        }   //enum Sounds

        /// <summary>
        /// Nombres de los sonidos numerados de la Enumeración Sounds.
        /// </summary>
        public static string[] SoundNames = new string[] {
            "Alarm1",
            "Alarm2",
            "Alarm3",
            "Alarm4",
            "Default",
            "Hwandsw",
            "Infbeg",
            "Infend",
            "Loudest",
            "Lowbatt",
            "MenuPop",
            "Msgbox",
            "Notify",
            "Online",
            "Quietest",
            "RecEnd",
            "Type",
            "Voicbeep",
        }; //string[] SoundNames

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor privado para que nadie sea capaz de crear un objeto de esta clase.
        /// </summary>
        private SoundPlayer()
        {
        } //constructor

        #endregion

        #region Funciones publicas

        /// <summary>
        /// Reproduce un sonido al precionar un botón
        /// </summary>
        public static void PlayButtonClick()
        {
            // ToString() passes the member name ("Hwandsw") as the sound name, so renaming the
            // enum member changes which sound is played. SND_SYNC blocks the calling thread for
            // the length of the sound.
            PlaySound(Sounds.Hwandsw.ToString(), System.IntPtr.Zero, PlaySoundFlags.SND_SYNC);
        } //function PlayButtonClick

        /// <summary>
        /// Reproduce un sonido cuando un click de boton falla.
        /// </summary>
        public static void PlayButtonClickFailed()
        {
            // Same as PlayButtonClick but with the "Quietest" sound; the call also blocks until
            // the sound ends, and the result of PlaySound is not checked.
            PlaySound(Sounds.Quietest.ToString(), System.IntPtr.Zero, PlaySoundFlags.SND_SYNC);
        } //function PlayButtonClickFailed
        
        #endregion
    }   //class SoundPlayer
}   //namespace TORLANOR.RounderButtons.CF2
