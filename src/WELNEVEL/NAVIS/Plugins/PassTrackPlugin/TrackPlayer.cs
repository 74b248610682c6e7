/*
 * Plays a stored track back one point per timer tick. Commands select a Track and start, pause or
 * stop playback, and each tick hands the point at TrackPosition to the imported plugin's
 * SendPoint. IsPlayed and IsPaused together hold the playback state. The three *ButtonEnabled
 * properties are derived from that state and the current track, so every handler that changes it
 * raises their notifications itself. A track must be set before Play.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Timers;
using System.Windows.Input;
using NLog;

using System.Windows;
using System.ComponentModel;

using WELNEVEL.SystemEx;
using WELNEVEL.SystemEx.WPF;
using WELNEVEL.NAVIS.NavisDb;
using System.Linq.Expressions;

namespace WELNEVEL.NAVIS.Plugins.PassTrackPlugin
{
    /// <summary>
    /// Контролер воспроизведения треков
    /// </summary>
    [Export]
    public class TrackPlayer : INotifyPropertyChanged
    {
        
        /// <summary>
        /// Макисмальная скорость воивозведения
        /// </summary>
        public const int MaxSpeed = 100;
        /// <summary>
        /// Минимальная скорость воспроизведения
        /// </summary>
        public const int MinSpeed = 10;

        #region Поля
        /// <summary>
        /// Supplied by MEF composition, and timer ticks call SendPoint on it, so it must be set
        /// before playback starts.
        /// </summary>
        [Import]
        private PassTrackPlugin passTrackPlugin;

        /// <summary>
        /// Текущий трек
        /// </summary>
        private Track currentTrack;
        /// <summary>
        /// Признак: проигрывается ли сейчас трек
        /// </summary>
        private bool isPlayed = false;
        /// <summary>
        /// Получена команда на воспроизведение трека
        /// </summary>
        private ICommand playCmd;
        private ICommand stopCmd;
        private ICommand pauseCmd;
        private ICommand setTrackCmd;
        /// <summary>
        /// Point count of the current track, copied when the track is set; playback ends once
        /// TrackPosition reaches it.
        /// </summary>
        private int trackSize;
        private bool isTrackSetted = false;
        private bool isPaused = false;
        /// <summary>
        /// Starts at MinSpeed, so the constructor's timer ticks every 10 * 100 = 1000 ms.
        /// </summary>
        private int speed = MinSpeed;
        /// <summary>
        /// Index of the next point to send; kept across pause, and reset to 0 on stop, at the end
        /// of the track and on track selection.
        /// </summary>
        private int trackPosition;
        /// <summary>
        /// Таймер воспроизведения
        /// </summary>
        private Timer timer;
        #endregion
        //----------------------------------------- Properties
        public int TrackSize 
        {
            get { return trackSize; }
            set 
            {
                trackSize = value;
                PropertyChanged.Raise(() => TrackSize);
            }
        }
        
        public int TrackPosition
        {
            get { return trackPosition; }
            set
            {
                trackPosition = value;
                PropertyChanged.Raise(() => TrackPosition);
            }
        }
        
        public int Speed
        {
            get { return speed; }
            set
            {
                speed = value;
                PropertyChanged.Raise(() => Speed);
                // A running timer is retimed at once, and the interval grows with the value: 50
                // gives 5000 ms between points, and 100 gives 10000 ms.
                if (timer != null)
                    timer.Interval = speed * MaxSpeed;
            }
        }
        
        public string CurrentTrackName
        {            
            get 
            { 
                if (currentTrack != null)
                    return currentTrack.Name;
                else return String.Empty;
            }
        }

        public bool IsPlayed
        {
            get { return isPlayed; }
            set
            {
                isPlayed = value;
                PropertyChanged.Raise(() => IsPlayed);
            }
        }
        /// <summary>
        /// Трек выбран
        /// </summary>
        public bool IsTrackSetted
        {
            get { return isTrackSetted; }
            set
            {
                isTrackSetted = value;
                PropertyChanged.Raise(() => IsTrackSetted);
            }
        }
        
        public bool IsPaused
        {
            get { return isPaused; }
            set
            {
                isPaused = value;
                PropertyChanged.Raise(() => IsPaused);
            }
        }
        
        public bool PlayedButtonEnabled
        {
            // Allowed when idle or paused with a non-empty track, so Play both starts and resumes.
            get { return (currentTrack != null) && (TrackSize > 0) && ((!IsPlayed) || IsPaused); }
        }
        public bool StopButtonEnabled
        {
            get { return (currentTrack != null) && IsPlayed; }
        }
        public bool PauseButtonEnabled
        {
            get { return (currentTrack != null) && IsPlayed && (!IsPaused); }
        }

        /// <summary>
        /// The timer is created but not started; only Play_Handler starts it. With no
        /// SynchronizingObject, Elapsed is raised on a thread-pool thread.
        /// </summary>
        public TrackPlayer()
        {
            timer = new Timer(Speed*MaxSpeed);
            timer.Elapsed += new ElapsedEventHandler(timer_Elapsed);
        }
        
        //--------------------------------------------------- commands
        public ICommand PlayCmd
        {            
            // Each command is created on first access and then cached.
            get { return playCmd ?? (playCmd = new RelayCommand(param => { Play_Handler(param); })); }
        }
        public ICommand StopCmd
        {
            get { return stopCmd ?? (stopCmd = new RelayCommand(param => { Stop_Handler(param); })); }
        }
        public ICommand PauseCmd
        {
            get { return pauseCmd ?? (pauseCmd = new RelayCommand(param => { Pause_Handler(param); })); }
        }
        public ICommand SetTrackCmd
        {
            // Executable only for a Track parameter, so SetTrack_Handler never receives null or
            // another type.
            get { return setTrackCmd ?? (setTrackCmd = new RelayCommand(param => { SetTrack_Handler(param); },(param) => param is Track)); }
        }
        #region Command Handlers
        /// <summary>
        /// Resumes from the current TrackPosition rather than rewinding, so a paused track
        /// continues where it stopped.
        /// </summary>
        private void Play_Handler(object param)
        {
            IsPlayed = true;
            IsPaused = false;
            timer.Start();
            // These flags are computed and have no setters, so they must be announced after
            // IsPlayed and IsPaused change.
            PropertyChanged.Raise(() => PauseButtonEnabled);
            PropertyChanged.Raise(() => PlayedButtonEnabled);
            PropertyChanged.Raise(() => StopButtonEnabled);
        }
        /// <summary>
        /// Rewinds, so the next Play starts from the first point and marks it as a new pass.
        /// </summary>
        private void Stop_Handler(object param)
        {
            IsPlayed = false;
            IsPaused = false;
            timer.Stop();
            TrackPosition = 0;
            PropertyChanged.Raise(() => PauseButtonEnabled);
            PropertyChanged.Raise(() => PlayedButtonEnabled);
            PropertyChanged.Raise(() => StopButtonEnabled);
        }
        /// <summary>
        /// Leaves IsPlayed true and keeps TrackPosition; only the timer stops.
        /// </summary>
        private void Pause_Handler(object param)
        {
            IsPaused = true;
            timer.Stop();
            PropertyChanged.Raise(() => PauseButtonEnabled);
            PropertyChanged.Raise(() => PlayedButtonEnabled);
            PropertyChanged.Raise(() => StopButtonEnabled);
        }
        private void SetTrack_Handler(object param)
        {
            // Clearing IsPlayed turns later timer ticks into no-ops, even though the timer is not
            // stopped here.
            IsPlayed = false;
            IsPaused = false;
            currentTrack = param as Track;
            PropertyChanged.Raise(() => CurrentTrackName);
            TrackPosition = 0;
            // An empty track gives 0, which keeps Play disabled.
            TrackSize = currentTrack.TrackPoints.Count;
            PropertyChanged.Raise(() => PauseButtonEnabled);
            PropertyChanged.Raise(() => PlayedButtonEnabled);
            PropertyChanged.Raise(() => StopButtonEnabled);
        }
        #endregion Command Handlers

        /// <summary>
        /// For a three-point track, ticks send indexes 0, 1 and 2; after the third tick
        /// TrackPosition is 3, and playback resets.
        /// </summary>
        void timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            if (IsPlayed && (!IsPaused))
            {
                if (currentTrack != null)
                {                    
                    TrackPoint pnt = currentTrack.TrackPoints.ElementAt(TrackPosition);
                    // The last argument is true only for index 0, the first point of a pass.
                    passTrackPlugin.SendPoint(pnt.PositionX, pnt.PositionY, pnt.PosDate, trackPosition == 0);
                    TrackPosition++;
                    // Reaching the end acts like Stop: the state is cleared, the position is
                    // rewound, the timer stops and the buttons refresh.
                    if (TrackPosition >= TrackSize)
                    {
                        IsPlayed = false;
                        IsPaused = false;
                        TrackPosition = 0;
                        timer.Stop();
                        PropertyChanged.Raise(() => PauseButtonEnabled);
                        PropertyChanged.Raise(() => PlayedButtonEnabled);
                        PropertyChanged.Raise(() => StopButtonEnabled);
                    }
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
