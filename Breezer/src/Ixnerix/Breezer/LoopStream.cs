using System;
using System.Windows;
using System.Windows.Threading;
using NAudio.Wave;
using Ixnerix.Breezer.Services;

namespace Ixnerix.Breezer
{
	/// <summary>
	/// Plays the inner stream, optionally looping it or a range of it, and reports the peak level of each channel
	/// </summary>
	internal class LoopStream : WaveChannel32
	{
		/// <summary>
		/// Wraps a 32-bit float stream. It adds looping, either of the whole stream or of a
		/// millisecond range, and peak metering per channel.
		/// </summary>
		private bool enableLooping;
		private float[] maxSamples;
		private int sampleCount;
		private WaveStream innerStream;

		/// <summary>
		/// A value of -1 in either repeat bound means that no range is set.
		/// </summary>
		private double repeatStart = -1;
		private double repeatEnd = -1;

		public int Fps
		{
			get { return fps; }
			set { fps = value; }
		}

		private int fps = 25;
		/// <summary>
		/// Number of sample frames accumulated between two meter notifications.
		/// </summary>
		private int samplesPerNotification;
		private bool hasCustomFps = false;

		public int SamplesPerNotification
		{
			get { return samplesPerNotification; }

			set { samplesPerNotification = value; }
		}

		private EventHandler<StreamVolumeEventArgs> dg;
		private StreamVolumeEventArgs cachedStreamVolumeEventArgs = new StreamVolumeEventArgs();

		/// <summary>Triggered when previously requested volume level is reached or is raised when using multiple notifications.</summary>
		public event EventHandler<StreamVolumeEventArgs> StreamVolumeChanged
		{
			add { dg = (EventHandler<StreamVolumeEventArgs>)Delegate.Combine(dg, value); }
			remove { dg = (EventHandler<StreamVolumeEventArgs>)Delegate.Remove(dg, value); }
		}

		/// <summary>Loop point in milliseconds. Where the output will jump back when it reaches the end.</summary>
		public double RepeatStart
		{
			get { return repeatStart; }
			set
			{
				repeatStart = value;
			}
		}

		/// <summary>Loop point in milliseconds. Where the output will jump back when it reaches the end.</summary>
		public double RepeatEnd
		{
			get { return repeatEnd; }
			set
			{
				repeatEnd = value;
			}
		}

		/// <summary>Enables or disables looping.</summary>
		public bool EnableLooping
		{
			get { return enableLooping; }
			set
			{
				enableLooping = value;
			}
		}

		/// <param name="stream">The input stream.</param>
		public LoopStream(WaveStream stream) : base(stream)
		{
		#region code
			innerStream = stream;
			// The delegate is created once, so each notification does not allocate a new one when
			// it is dispatched to the UI thread.
			raiseVolumeChangeNotification = () =>
			{
				RaiseStreamVolumeNotification();
			};
			// ProcessData reads 4-byte floats, so any other sample size would misread the buffer.
			if (this.WaveFormat.BitsPerSample != 32)
				throw new ArgumentException("Metering Stream expects 32 bit floating point audio", "stream");
			maxSamples = new float[this.WaveFormat.Channels];
			// calculate how many samples between each notification
			int calculatedSpn;

			calculatedSpn = stream.WaveFormat.SampleRate / fps; // sample rate is fixed but do the math again as the user could have changed the fps (not an UI feature, for now)
			// The performance level overrides the fps-based value. For example, at 44100 Hz, level
			// 0 gives 1470 frames (30 per second) and level 4 gives 4410 (10 per second). Levels
			// outside 0–4 keep SampleRate / fps.
			switch (ServiceBase.Settings.MachinePerformanceLevel)
			{
				case 0: calculatedSpn = stream.WaveFormat.SampleRate / 30; break;
				case 1: calculatedSpn = stream.WaveFormat.SampleRate / 25; break;
				case 2: calculatedSpn = stream.WaveFormat.SampleRate / 20; break;
				case 3: calculatedSpn = stream.WaveFormat.SampleRate / 15; break;
				case 4: calculatedSpn = stream.WaveFormat.SampleRate / 10; break;
			}
			this.SamplesPerNotification = calculatedSpn;
			#endregion
		}

		/// <summary>Sets a start and end point to cycle between during playback. Clear by calling ClearRepeatRange.</summary>
		public void SetRepeatRange(double start, double stop)
		{
			repeatStart = start;
			repeatEnd = stop;
		}

		/// <summary>Clears the repeat start and end points for looping.</summary>
		public void ClearRepeatRange()
		{
			repeatStart = -1;
			repeatEnd = -1;
		}

		/// <summary>
		/// Called when data is requested from a stream
		/// </summary>
		/// <param name="count">Requested amount of Data</param>
		/// <returns>True if data is avaliable</returns>
		public override bool HasData(int count)
		{
			// While looping, the stream always reports data, so the mixer never drops it at the
			// end.
			if (EnableLooping) return true;
			else return base.HasData(count);
		}

		/// <summary>Implementation of NAudio's Read method that reads each byte in the Stream and 
		/// calls ProcessData once enough bytes have been read.</summary>
		/// <param name="buffer">Buffer to Read in</param>
		/// <param name="offset">Offset location in buffer</param>
		/// <param name="count">Total bytes/samples to read</param>
		/// <returns>Total bytes/samples read</returns>
		public override int Read(byte[] buffer, int offset, int count)
		{
			if (enableLooping)
			{
				int totalBytesRead = 0;

				// Keeps reading until the buffer is full, rewinding as needed so the caller always
				// gets count bytes.
				while (totalBytesRead < count)
				{
					int bytesRequired = count - totalBytesRead;
					int bytesRead = base.Read(buffer, offset + totalBytesRead, bytesRequired);
					// This is the over ride to repeat a range within a file
					// Used to play a single note.
					if (RepeatEnd != -1 && RepeatStart != -1)
					{
						if (innerStream != null)
						{
							TimeSpan ts = innerStream.CurrentTime;
							// The jump to repeatStart goes through the player rather than this
							// stream, so its precision depends on the read granularity.
							if (ts.TotalMilliseconds >= RepeatEnd)
							{
								// Works well most of the times, some notes are not very precise
								Workspace.Player.Position = repeatStart;
							}
							else if (bytesRead < bytesRequired)
							{
								// The stream ended before the range end, so it rewinds to the range start
								CurrentTime = TimeSpan.FromMilliseconds(repeatStart);
							}
						}
					}
					else
					{
						// A short read means the end of the stream was reached, so it rewinds to 0
						// and the next pass fills the rest.
						if (bytesRead < bytesRequired)
						{
							Position = 0;
						}
						if (Position >= Length)
						{
							Position = 0;
						}
					}

					totalBytesRead += bytesRead;
				}

				ProcessData(buffer, offset, totalBytesRead);

				return totalBytesRead;
			}

			int bytesReadFromSource = base.Read(buffer, offset, count);
			ProcessData(buffer, offset, bytesReadFromSource);
			return bytesReadFromSource;
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}

		/// <summary>
		/// Samples are interleaved, so each frame takes one float per channel. It tracks the
		/// maximum per channel and, every samplesPerNotification frames, posts a notification and
		/// resets the peaks.
		/// </summary>
		private void ProcessData(byte[] buffer, int offset, int count)
		{
			int bytesRead = 0;
			int channels = maxSamples.Length;

			while (bytesRead < count)
			{
				for (int n = 0; n < channels; n++)
				{
					// Only the maximum is kept, without the absolute value, so negative-only peaks
					// register as 0.
					float sampleValue = BitConverter.ToSingle(buffer, offset + bytesRead);
					maxSamples[n] = Math.Max(maxSamples[n], sampleValue);
					bytesRead += 4;
				}

				sampleCount++;

				if (sampleCount >= samplesPerNotification)
				{
					// I get here about 30 time per second
					Workspace.Instance.WpfDispatcher.BeginInvoke(DispatcherPriority.Normal, raiseVolumeChangeNotification);
					// The peaks are cleared right after BeginInvoke, so the UI may read values
					// that are already reset or partly refilled when it runs.
					sampleCount = 0;
					Array.Clear(maxSamples, 0, channels);
				}
			}
		}

		private Action raiseVolumeChangeNotification;

		private void RaiseStreamVolumeNotification()
		{
			if (dg != null)
			{
				// A clone is sent so handlers do not see later changes from the audio thread. The
				// args object itself is reused for every event.
				cachedStreamVolumeEventArgs.MaxSampleValues = (float[])maxSamples.Clone();

				dg(this, cachedStreamVolumeEventArgs);
			}
		}
	}
}
