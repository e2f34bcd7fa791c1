/*
 * Plays audio files through the Windows MCI string interface by sending text commands with
 * Win32Api.MciSendString. Every command names the same alias, "mymedia", so the device is
 * whichever file was last opened under that alias. A nonzero m_length marks the device as open:
 * OpenMedia sets it from the reported length, CloseMedia resets it to 0, and most methods check it
 * before sending commands. The static PlaySound and StopSound drive one shared instance that is
 * created on first use.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using telvenia.win32;

namespace telvenia.media
{
    public class SoundPlayer
    {
        /// <summary>
        /// Shared instance for the static helpers; created by the first PlaySound and kept after
        /// StopSound.
        /// </summary>
        private static SoundPlayer m_sharedPlayer = null;

        private static void InitSharedPlayer()
        {
            if (m_sharedPlayer == null)
            {
                m_sharedPlayer = new SoundPlayer();
            }
        }

        public static void PlaySound(string _file)
        {
            if (string.IsNullOrEmpty(_file)) { return; }

            InitSharedPlayer();

            m_sharedPlayer.Play(_file,false);
        }

        public static void StopSound()
        {
            if (m_sharedPlayer != null)
            {
                m_sharedPlayer.Stop();
                // Stops and closes the device but keeps the instance for the next PlaySound.
                m_sharedPlayer.CloseMedia();
            }
        }

        string m_file;
        /// <summary>
        /// Media length as reported by MCI; 0 means nothing is open.
        /// </summary>
        int m_length;
        bool m_loop;
        /// <summary>
        /// Reply buffer reused by every status query; each query passes 32 as its size.
        /// </summary>
        StringBuilder m_outstr;

        /// <summary>
        /// Checked only by Play(string, bool) and Resume; Play(), Pause, Stop and Seek ignore it.
        /// </summary>
        bool m_enable;
	
		public SoundPlayer()
        {
            m_file = string.Empty;
            m_outstr = new StringBuilder(128);
            m_loop = false;
            m_enable = true;
            m_length = 0;
        }

        public SoundPlayer(string _filename)
            :this()
        {
            m_file = _filename;
            // If opening fails, m_length stays 0 and Play() tries again with m_file.
            this.OpenMedia(m_file);
        }

        public void Dispose()
        {
            if(m_length>0)CloseMedia();
            m_file = string.Empty;
        }

        private void CloseMedia()
        {
            if (m_length > 0)
            {
                string command;
                command = "stop mymedia";
                // Stops, then closes, to release the alias.
                Win32Api.MciSendString(command, null, 0, 0);
                command = "close mymedia";
                Win32Api.MciSendString(command, null, 0, 0);

                // Marks the device closed for every other method.
                m_length = 0;
            }
        }

        private bool OpenMedia(string _file)
        {
            // Returns true when something is already open, without looking at _file, so switching
            // files needs CloseMedia first, as Play(string, bool) does.
            if (m_length > 0) { return true; }
            if (string.IsNullOrEmpty(_file)) { return false; }
            if(!File.Exists(_file))
            {
                return false;
            }
            string cmd = string.Format("open \"{0}\" Alias mymedia", _file);
            // The reply to open is not checked; success is judged by whether the length query
            // returns text.
            Win32Api.MciSendString(cmd,m_outstr,32,0);

            cmd = "status mymedia length";
            Win32Api.MciSendString(cmd,m_outstr,32,0);

            if(m_outstr.Length>0)
            {
                m_length = Convert.ToInt32(m_outstr.ToString());
                return true;
            }
            else
            {
                m_length =0;
                return false;
            }
        }

        

        public bool Play()
        {
            // When nothing is open, m_file is opened; when something is open and already playing,
            // the method returns early.
            if(m_length==0)
            {
                if (!OpenMedia(m_file))
                {
                    return false;
                }
            }
            else
            {
                //媒体正在播放中，不必再次播放。
                if (GetPlayState() == PlayState.Playing)
                {
                    return true;
                }
            }

            int pos = GetPlayPosition();

            // At or past the end, rewinds so playback starts from the beginning.
            if (pos >= m_length)
            {
                pos = 0;
                Seek(pos);
            }

            string cmd = string.Format("play mymedia");

            // "repeat" is added only when starting from 0. For example, a looping file paused at
            // 500 plays once to the end without repeating.
            if(pos==0 && m_loop)
            {
                cmd += " repeat";
            }
            Win32Api.MciSendString(cmd,null,0,0);

            return true;
        }

        public bool Play(string _filename,bool _loop)
        {
            if (!m_enable) { return false; }
            //重新打开
            if (m_length > 0)
            {
                Stop();
                CloseMedia();
                m_length = 0;
            }

            if (!OpenMedia(_filename))
            {
                return false;
            }
            // The file name and loop flag are stored only after the open succeeds.
            m_file = _filename;
            m_loop = _loop;

            String cmd= String.Format("play mymedia");
            if (_loop)
            {
                cmd +=" repeat";
            }
            Win32Api.MciSendString(cmd, null, 0, 0);

            return true;
        }

        public void Stop()
        {
            if(m_length>0)
            {
                // "stop" is sent only while playing; a paused device is left as it is.
                if(GetPlayState()==PlayState.Playing)
                {
                    Win32Api.MciSendString("stop mymedia",null,0,0);
                }
            }
        }

        public void Resume()
        {
            if (!m_enable) { return; }
            // Sent to the alias without checking whether a file is open.
            Win32Api.MciSendString("resume mymedia",null,0,0);
        }

        public void Seek(int _position)
        {
            if (m_length == 0) { return; }

            // Valid positions run from 0 to m_length − 1; other values are ignored.
            if (_position >= 0 && _position < m_length)
            {
                Win32Api.MciSendString("seek mymedia to " + _position.ToString(), null, 0, 0);
            }
        }

        public void Pause()
        {
            Win32Api.MciSendString("pause mymedia",null,0,0);
        }

        public bool Enable { get { return m_enable; } set { m_enable = value; } }

        public string Filename { get { return m_file; } }

        public bool IsLoop { get { return m_loop; } }

        public PlayState State { get { return GetPlayState(); } }
        
        public int Position { get { return GetPlayPosition(); } }
        
        public int GetPlayPosition()
        {
            // A closed device reports position 0; an empty reply also gives 0.
            if (m_length == 0) { return 0; }
            int pos;
            string cmd;
            
            cmd="status mymedia position";
            Win32Api.MciSendString(cmd,m_outstr,32,0);

            if (m_outstr.Length== 0)
            {
                pos=0;
            }
            else
            {
                cmd = m_outstr.ToString(0, m_outstr.Length);
                pos = Convert.ToInt32(cmd);
            }

            return pos;
        }
        
        public PlayState GetPlayState()
        {
            // A closed device reports Stopped without sending a query.
            if(m_length==0)
            {
                return PlayState.Stopped;
            }

            string cmd;

            cmd="status mymedia mode";
            Win32Api.MciSendString(cmd,m_outstr,32,0);
            if(m_outstr.Length==0)
            {
                // An empty reply, like an unrecognised mode string below, maps to None.
                return PlayState.None;
            }

            cmd=m_outstr.ToString(0,m_outstr.Length);
            if (cmd == "playing")
            {
                return PlayState.Playing;
            }
            else if (cmd == "stopped")
            {
                return PlayState.Stopped;
            }
            else if (cmd == "paused")
            {
                return PlayState.Paused;
            }
            else return PlayState.None;
        }
    }
}

namespace telvenia.media
{
    /// <summary>
    /// 播放状态
    /// </summary>
    public enum PlayState
    {
        /// <summary>
        /// Returned when MCI gives no reply or an unrecognised mode.
        /// </summary>
        None = 0,
        Playing,
        Paused,
        Stopped,
    }
}
