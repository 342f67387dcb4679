/*
 * Shows an on-screen debug overlay that F3 toggles. A list of string callbacks, seeded with update
 * time, draw time and FPS, is drawn as shadowed text lines. Registered DebugData entries follow as
 * text, line graphs or bar graphs. Update also calls Update on any entry's Tag that is updateable.
 * The overlay can only be turned on when the debug font loaded in the constructor or in Reset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Input.Touch;
using Nucleus.Rendering;

namespace Nucleus
{

	public class DefaultDebugManager : BaseControl, IDebugManager
	{

		public bool DebugEnabled
		{
			get { return this.debugEnabled; }
			set
			{
				// CanEnableDebug is false when the font failed to load, so turning debug on then
				// leaves the overlay off instead of drawing with no font.
				if (this.CanEnableDebug)
				{
					this.debugEnabled = value;
				}
				else
				{
					this.debugEnabled = false;
				}
			}
		}
		public bool CanEnableDebug { get; protected set; }

		public List<GetString> DebugInfos;
		List<DebugData> DebugDataList;
		public SpritebatchDrawer SpriteBatch;
		public NucleusFont DefaultFont;

		protected const string TotalMemoryKey = "DeviceTotalMemory";
		protected const string CurrentMemoryKey = "ApplicationCurrentMemoryUsage";
		protected const string PeakMemoryKey = "ApplicationPeakMemoryUsage";

		protected bool debugEnabled;

		public DefaultDebugManager()
		{
			this.DebugInfos = new List<GetString>();
			DebugInfos.Add(GetUpdateTime);
			DebugInfos.Add(GetDrawTime);
			DebugInfos.Add(GetFPS);

			this.DebugDataList = new List<DebugData>();
			this.SpriteBatch = new SpritebatchDrawer();

			// A missing font does not stop construction; it only blocks DebugEnabled.
			try
			{
				this.DefaultFont = Core.Instance.ContentManager.Load<NucleusFont>("fonts\\debugsmall");
				this.CanEnableDebug = true;
			}
			catch
			{
				this.CanEnableDebug = false;
			}

		}
		public void AddDebugString(GetString get)
		{
			this.DebugInfos.Add(get);
		}
		public void AddDebugData(DebugData data)
		{
			// Adding the same entry twice is ignored, so it is drawn only once per frame.
			if (!this.DebugDataList.Contains(data))
			{
				this.DebugDataList.Add(data);
			}
		}

		string GetUpdateTime()
		{
			return "Update: "+FloatUtil.Format(Core.Instance.UpdateTime, 2);
		}
		string GetDrawTime()
		{
			return "Draw: "+FloatUtil.Format(Core.Instance.DrawTime, 2);
		}
		string GetFPS()
		{
			return "FPS: "+FloatUtil.Format(Core.Instance.FPS, 2);
		}
		public string GetTotalMemory()
		{
			return "";
		}
		public string GetGPUMemory()
		{
			return "";
		}
		public string GetMemory()
		{
			return "";
		}

		public void WriteLog(Exception ex)
		{
			
		}
		/// <summary>
		/// Rebuilds every list from scratch, so strings and data added since construction are
		/// dropped and only the three default lines remain.
		/// </summary>
		public void Reset()
		{
			this.DebugInfos = null;
			this.DebugInfos = new List<GetString>();
			DebugInfos.Add(GetUpdateTime);
			DebugInfos.Add(GetDrawTime);
			DebugInfos.Add(GetFPS);

			this.DebugDataList = null;
			this.DebugDataList = new List<DebugData>();
			this.SpriteBatch = new SpritebatchDrawer();

			try
			{
				this.DefaultFont = Core.Instance.ContentManager.Load<NucleusFont>("fonts\\debugsmall");
				this.CanEnableDebug = true;
			}
			catch
			{
				this.CanEnableDebug = false;
			}
		}

	
		public override void Update()
		{
			base.Update();

			if (Core.Instance.InputManager.IsKeyPress(Keys.F3))
			{
				this.DebugEnabled = !this.DebugEnabled;
			}
			for (int i = 0; i < this.DebugDataList.Count; i++)
			{
				var val = this.DebugDataList[i];
				// Tag may hold a graph object created in Draw; any Tag that is updateable gets one
				// update per frame.
				if (val.Tag is INUpdateable)
				{
					((INUpdateable)val.Tag).Update();
				}
			}
		}
		public override void Draw()
		{
			if (this.DebugEnabled)
			{
				if (this.DebugInfos.Count > 0 || this.DebugDataList.Count > 0)
				{
					this.SpriteBatch.Begin();

					// Text starts 30 pixels down, and each line moves the next down by 1.2 times
					// its measured height, so a 15-pixel string adds 18.
					int yGap = 30;

					for (int i = 0; i < this.DebugInfos.Count; i++)
					{
						var val = this.DebugInfos[i];
						var str = val.Invoke();
						var size = this.DefaultFont.MeasureString(str);
						var ySize = (int)(size.Y*1.2f);
						// Drawing black 2 pixels down and right first, then white on top, gives a
						// drop shadow.
						this.SpriteBatch.DrawString(this.DefaultFont, str, new Vector2(50, yGap) + new Vector2(2), Color.Black);
						this.SpriteBatch.DrawString(this.DefaultFont, str, new Vector2(50, yGap), Color.White);
						yGap += ySize;
					}

					int xGap = 0;
					for (int i = 0; i < this.DebugDataList.Count; i++)
					{
						var val = this.DebugDataList[i];
						switch (val.Visualization)
						{
							case DebugDataVisualization.PlainText:
								var str = val.Title+": "+FloatUtil.Format(val.Data, val.DecimalCases);
								xGap = 50;
								this.SpriteBatch.DrawString(this.DefaultFont, str, new Vector2(xGap, yGap) + new Vector2(2), Color.Black);
								this.SpriteBatch.DrawString(this.DefaultFont, str, new Vector2(xGap, yGap), Color.White);
								yGap += (int)(this.DefaultFont.MeasureString(str).Y*1.2f);
							break;
							case DebugDataVisualization.Graphic:
								// The graph object is cached in Tag and replaced only when Tag
								// holds something else, so it persists across frames.
								if (val.Tag == null || !(val.Tag is DebugGraph))
								{
									val.Tag = new DebugGraph();
								}
								var gd = (DebugGraph)val.Tag;
								xGap = 50;
								gd.Data = val;
								gd.Draw(this.SpriteBatch, xGap, yGap, this.DefaultFont);
								// The next line starts 250 pixels below this graph's top.
								yGap += 250;
							break;
							case DebugDataVisualization.BarGraphic:
								if (val.Tag == null || !(val.Tag is DebugBarGraph))
								{
									val.Tag = new DebugBarGraph();
								}
								var barGraph =(DebugBarGraph)val.Tag;

								// Bar graphs flow left to right and wrap at 300 pixels. With width
								// 100 and xGap 0, the first three are drawn at 100, 200 and 300.
								// The fourth would pass 300, so it drops 250 pixels and starts at
								// 50. A text line or line graph before them sets xGap to 50.
								if(xGap+barGraph.Width > 300)
								{
									yGap += 250;
									xGap = 50;
								}
								else
								{
									xGap += barGraph.Width;
								}
								
								barGraph.Data = val;
								barGraph.Draw(this.SpriteBatch, xGap, yGap, this.DefaultFont);
							break;
						}
					}


					this.SpriteBatch.End();
				}
			}
	}
}
}
