/*
 * Keeps one WarpBar for each screen rectangle given at construction, in the same order, and fans
 * Show and Hide out as Start and Stop on all of them.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Melsarex.Common
{
	class WarpBarManager
	{
		List<WarpBar> m_warpBars;
	
		public WarpBarManager(List<Rectangle> screenBounds)
        {
			m_warpBars = new List<WarpBar>(screenBounds.Count);
            foreach (Rectangle r in screenBounds)
            {
                WarpBar warpBar = new WarpBar(r);
                m_warpBars.Add(warpBar);
            }
        }

		public void Show()
        {
            foreach (WarpBar warpBar in m_warpBars)
            {
				warpBar.Start();
            }
        }

        public void Hide()
        {
            foreach (WarpBar warpBar in m_warpBars)
            {
				warpBar.Stop();
            }
        }

	}
}
