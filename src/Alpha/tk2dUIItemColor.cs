/*
 * Tints the sprites and text meshes listed in tweenItems toward a down color while the sibling
 * tk2dUIItem is pressed, and back to an up color on release. Initialize turns each inspector entry
 * into a cached ColorItem that holds the entry's first colorable component and its two colors, and
 * drops entries that cannot be colored. The press and release handlers share one HOTween Sequence
 * and kill any running one before building the next. When the duration is zero or negative they
 * set the color at once through reflection. Handlers are attached on enable, and on disable they
 * are detached and the up colors are put back.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;

/// <summary>
/// change simple Sprite or Label color in tk2dUIItem
/// </summary>
namespace Alpha
{
	[RequireComponent(typeof(tk2dUIItem))]
	public class tk2dUIItemColor : MonoBehaviour
	{
		/// <summary>
		/// Inspector entry pairing a target GameObject with its colors; Initialize copies these
		/// values into items, so later edits here need Initialize again.
		/// </summary>
		[System.Serializable]
		public class TweenItem
		{
			public GameObject target;
			public Color upColor;
			public Color downColor;
		}
		
		/// <summary>
		/// Press tween length in seconds; the default 0 makes ButtonDown set the down color
		/// instantly instead of tweening.
		/// </summary>
		[SerializeField] float downDuration;

		[ReadOnlyAttribute(true)]
		[SerializeField] TweenItem[] tweenItems;
		
		/// <summary>
		/// Release tween length; a value of zero or less makes ButtonUp snap straight to the up
		/// colors.
		/// </summary>
		[SerializeField] float upDuration = 0.2f;
		
		/// <summary>
		/// The single tween shared by press and release; each handler kills it before creating its
		/// own, so two tweens never drive the same color at once.
		/// </summary>
		Sequence seq;
		tk2dUIItem uiItem;
		
		/// <summary>
		/// Filled by Initialize; ColorItemCount can be smaller than tweenItems.Length because null
		/// entries, null targets and targets with no colorable component are skipped.
		/// </summary>
		List<ColorItem> items = new List<ColorItem>();

		public int ColorItemCount { get { return items.Count; } }

		void Awake()
		{
			uiItem = GetComponent<tk2dUIItem>();
			
			Initialize();
		}
		
		void OnEnable()
		{
			// Handlers are added on every enable and removed on every disable, so they are never
			// registered twice.
			if (uiItem == null)
				return;

			uiItem.OnDown += ButtonDown;
			uiItem.OnUp += ButtonUp;
		}
		
		void OnDisable()
		{
			if (uiItem == null)
				return;
			
			uiItem.OnDown -= ButtonDown;
			uiItem.OnUp -= ButtonUp;
			
			// Kill a running press or release tween and restore the up colors, so a button
			// disabled while held down does not stay tinted.
			if (seq != null && !seq.destroyed)
			{
				seq.Kill();
				seq = null;
			}
			ResetColor();
		}
		
		/// <summary>
		/// Searches tweenItems by GameObject reference, not items, so it returns the inspector
		/// color even for entries Initialize skipped; when a target is listed twice the first match
		/// wins.
		/// </summary>
		public Color GetTargetColor( GameObject target, bool isUp) {

			TweenItem item = null;
			foreach(TweenItem titem in tweenItems) {
				if(titem.target == target ) {
					item = titem;
					break;
				}
			}

			PriveLio.Diagnostics.Debugger.Assert( item!=null );
			
			Color color = Color.white;	
			if(isUp) color = item.upColor;
			else color = item.downColor;
			
			return color;
		}

		/// <summary>
		/// _index addresses tweenItems, so it must be in range of the inspector array, not of
		/// items. Initialize must rerun because each ColorItem holds its own copy of the colors,
		/// and ResetColor shows the new up color right away.
		/// </summary>
		public void ChangeItemColor(int _index, Color _upColor, Color _downColor) {
			tweenItems[_index].upColor = _upColor;
			tweenItems[_index].downColor = _downColor;
			Initialize();
			ResetColor();
		}	

		void ButtonDown()
		{
			if (!enabled) return;

			if (seq != null && !seq.destroyed)
			{
				seq.Kill();
				seq = null;
			}
			
			// With downDuration 0.15, every target gets a linear tween inserted at time 0, so all
			// of them change together and finish after 0.15 seconds.
			if (downDuration > 0)
			{
				seq = new Sequence();
				
				for (int i=0; i < items.Count; i++)
				{
					TweenParms tweenParms = new TweenParms()
						.Prop("color", items[i].DownColor)
						.Ease(EaseType.Linear);
					
					// HOTween finds the member named "color" on the component object, so each
					// target needs a writable color field or property.
					seq.Insert(0f, HOTween.To(items[i].Target, downDuration, tweenParms));
				}
				seq.Play();
			}
			else
			{
				for (int i=0; i < items.Count; i++)
					SetPropValue<Color>(items[i].Target, "color", items[i].DownColor);
			}
		}
		
		void ButtonUp()
		{
			if (!enabled) return;
		
			if (seq != null && !seq.destroyed)
			{
				seq.Kill();
				seq = null;
			}
			
			if (upDuration > 0)
			{
				seq = new Sequence();
				
				for (int i=0; i < items.Count; i++)
				{
					TweenParms tweenParms = new TweenParms()
					.Prop("color", items[i].UpColor)
					.Ease(EaseType.Linear);
					
					seq.Insert(0f, HOTween.To(items[i].Target, upDuration, tweenParms));
				}
				seq.Play();
			}
			else
			{
				for (int i=0; i < items.Count; i++)
					SetPropValue<Color>(items[i].Target, "color", items[i].UpColor);
			}
		}
				
		/// <summary>
		/// Clearing first keeps repeated calls, such as those from ChangeItemColor, from adding
		/// duplicate entries.
		/// </summary>
		void Initialize()
		{
			items.Clear();
			
			for (int i=0; i < tweenItems.Length; i++)
			{				
				if (tweenItems[i] == null)
					continue;
					
				if (tweenItems[i].target == null)
					continue;

				object colorObject = GetColorObject(tweenItems[i].target);
				if (colorObject == null) continue;
				
				items.Add(new ColorItem(colorObject, tweenItems[i].upColor, tweenItems[i].downColor));
			}
		}
		
		/// <summary>
		/// Writes the up colors with no tween; used after a disable and after a color change.
		/// </summary>
		void ResetColor()
		{
			for (int i=0; i < items.Count; i++)
				SetPropValue<Color>(items[i].Target, "color", items[i].UpColor);
		}
				
		
		/// <summary>
		/// Checks tk2dBaseSprite, then tk2dTextMesh, then TextMesh, so an object with several of
		/// these is tinted only through the first one found; returns null when none is present.
		/// </summary>
		object GetColorObject(GameObject go)
		{
			object obj = go.GetComponent<tk2dBaseSprite>();
			if (obj == null)
				obj = go.GetComponent<tk2dTextMesh>();
			if (obj == null)
				obj = go.GetComponent<TextMesh>();
			
			return obj;
		}	
		
		/// <summary>
		/// Looks for a public field with that name first, then a property, and returns default(T)
		/// if neither exists.
		/// </summary>
		T GetPropValue<T>(object target, string name)
		{
			FieldInfo field = target.GetType().GetField(name);
			if (field != null)
				return (T)field.GetValue(target);
			
			PropertyInfo prop = target.GetType().GetProperty(name);
			if (prop != null)
				return (T)prop.GetValue(target, null);

			return default(T);
		}
		/// <summary>
		/// Tries the field and then the property independently, so it does nothing when neither
		/// exists.
		/// </summary>
		void SetPropValue<T>(object target, string name, T val)
		{
			FieldInfo field = target.GetType().GetField(name);
			if (field != null) field.SetValue(target, val);
			
			PropertyInfo prop = target.GetType().GetProperty(name);
			if (prop != null) prop.SetValue(target, val, null);
		}
		
		/// <summary>
		/// Read-only snapshot of one resolved target and its colors; the this() call is needed so
		/// the auto-properties' backing fields are assigned before their setters run.
		/// </summary>
		struct ColorItem
		{
			public ColorItem(object _target, Color _upColor, Color _downColor) : this()
			{
				Target = _target;
				UpColor = _upColor;
				DownColor = _downColor;
			}
			
			public object Target { get; private set; }
			public Color UpColor { get; private set; }
			public Color DownColor { get; private set; }
		}
	}
}//end namespace
