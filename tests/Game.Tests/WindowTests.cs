/*
 * Tests the keys that show and hide windows, dragging that keeps a window inside the screen, and
 * bringing a clicked window to the front. It also tests fading log and damage texts, plus the
 * wheel scene's motion material and the material cache. Hidden reads a window's header text, which
 * ends in (hidden) when that window is closed.
 */
using System;
using UnityEngine;
using UnityEngine.PostProcessing;
using Xunit;

namespace Game.Tests
{
	public class WindowTests
	{
		static bool Hidden(Play play, string window)
		{
			return play.Show("Canvas/" + window + "/HeaderText").Contains("(hidden)");
		}

		[Fact]
		public void WindowsToggleMoveComeToFrontAndMessagesFade()
		{
			using (Play play = new Play())
			{
				play.Run("key I", "key P", "key U");
				Assert.False(Hidden(play, "Inventory") || Hidden(play, "Character") || Hidden(play, "PlayerStats"));
				// Pressing the same keys again closes all three windows, and the close button does
				// the same.
				play.Run("key I", "key P", "key U");
				Assert.True(Hidden(play, "Inventory") && Hidden(play, "Character") && Hidden(play, "PlayerStats"));
				play.Run("key I", "click Canvas/Inventory/CloseButton");
				Assert.True(Hidden(play, "Inventory"));

				play.Run("key I", "key P", "drag Canvas/Inventory/HeaderText 1590 10");
				// Dragging the header to the far corner leaves the window at (1410, 150), held
				// inside the screen.
				Assert.StartsWith("Canvas/Inventory at (1410.00, 150.00)", play.Show("Canvas/Inventory"));
				Transform canvas = play.Find("Canvas").transform;
				play.Run("click Canvas/Character");
				// A clicked window becomes the canvas's last child, so it draws over the others.
				Assert.Equal(canvas.childCount - 1, play.Find("Canvas/Character").transform.GetSiblingIndex());
				play.Run("click Canvas/Inventory");
				Assert.Equal(canvas.childCount - 1, play.Find("Canvas/Inventory").transform.GetSiblingIndex());

				play.Run("key F3", "click Canvas/Shop/SlotsPanel/Slots/Slot0/#1 right");
				// A right click in the shop without enough gold logs a red message. It has faded
				// to alpha 0.4 after 1.75 s and is gone after 2.05 s.
				Assert.Contains("text=\"Not enough gold.\" colour=1,0,0,1\n", play.Show("Canvas/Log").Replace("\r", ""));
				play.Run("wait 1.75");
				Assert.Contains("text=\"Not enough gold.\" colour=1,0,0,0.4", play.Show("Canvas/Log"));
				play.Run("wait 0.3");
				Assert.DoesNotContain("Not enough gold.", play.Show("Canvas/Log"));

				play.Run("key F4", "key Z", "aim -12 6", "hold Mouse0 1", "frames 1");
				// The damage number is the newest canvas child. It reads 6, rises more than one
				// unit within a second, and is hidden after two seconds.
				string text = "Canvas/#" + (canvas.childCount - 1);
				Assert.Contains("text=\"6\"", play.Show(text));
				float start = play.Find(text).transform.position.y;
				play.Run("wait 1");
				Assert.True(play.Find(text).transform.position.y > start + 1);
				play.Run("wait 1");
				Assert.EndsWith("(hidden)", play.Show(text).Trim());
				play.NoErrors();
			}
		}

		[Fact]
		public void DraggedWindowStaysOnEveryEdge()
		{
			using (Play play = new Play())
			{
				play.Run("key P", "drag Canvas/Character/HeaderText 5 895");
				// Drags past each edge clamp the window's position into 150..1450 by 150..750.
				// Away from the edges it sits 136 below the pointer, so a drag to y 450 gives 314.
				Assert.StartsWith("Canvas/Character at (150.00, 750.00)", play.Show("Canvas/Character"));
				play.Run("drag Canvas/Character/HeaderText 1595 890");
				Assert.StartsWith("Canvas/Character at (1450.00, 750.00)", play.Show("Canvas/Character"));
				play.Run("drag Canvas/Character/HeaderText 2 -40");
				Assert.StartsWith("Canvas/Character at (150.00, 150.00)", play.Show("Canvas/Character"));
				play.Run("drag Canvas/Character/HeaderText 700 450");
				Assert.StartsWith("Canvas/Character at (700.00, 314.00)", play.Show("Canvas/Character"));
			}
		}

		[Fact]
		public void ArrowKeysSpinTheWheelAndSetItsMotionAmount()
		{
			using (Play play = new Play("Wheel"))
			{
				// Holding up raises the motion amount, reaching 0.09 after 10 frames, and caps it
				// at 0.25. Holding down caps it at -0.25.
				Assert.Contains("_MotionAmount=0.09", play.Run("hold UpArrow 10", "show Wheel"));
				Assert.Contains("_MotionAmount=0.25", play.Run("hold UpArrow 60", "show Wheel"));
				Assert.Contains("_MotionAmount=-0.25", play.Run("hold DownArrow 200", "show Wheel"));
				Assert.Equal("PostFX - Motion Vectors", play.Find<Renderer>("Wheel/MotionVectors").sharedMaterial.name);
				play.NoErrors();
			}
		}

		[Fact]
		public void MaterialFactoryCachesRefusesAndDisposes()
		{
			using (Play play = new Play("Wheel"))
			{
				// Get returns the same material for the same shader name and throws for a shader
				// it cannot find. After Dispose and one frame, the old material compares equal to
				// null as a destroyed Unity object, while the next Get creates a new one.
				MaterialFactory factory = new MaterialFactory();
				Material material = factory.Get("Hidden/Post FX/Motion Vectors");
				Assert.Same(material, factory.Get("Hidden/Post FX/Motion Vectors"));
				Assert.Throws<ArgumentException>(() => factory.Get("Hidden/Post FX/Nothing"));

				factory.Dispose();
				play.Run("frames 1");
				Assert.True(material == null);
				Material fresh = factory.Get("Hidden/Post FX/Motion Vectors");
				Assert.NotSame(material, fresh);
				Assert.True(fresh != null);
			}
		}
	}
}
