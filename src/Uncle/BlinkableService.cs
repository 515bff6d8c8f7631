/*
 * A registry of blinkable elements grouped by identifier, so other code can start or stop every
 * element that shares an identifier at once. blinkableElements holds all registered elements, and
 * current holds the groups that are blinking now, so StopBlink only touches groups that were
 * started.
 */
using System.Collections.Generic;
using Sticky.Utils.Services;

namespace Uncle
{
	public class BlinkableService : IService
	{
		private Dictionary<string, List<BlinkableElement>> blinkableElements;
		private Dictionary<string, List<BlinkableElement>> current;

		public BlinkableService()
		{
			blinkableElements = new Dictionary<string, List<BlinkableElement>>();
			current = new Dictionary<string, List<BlinkableElement>>();
		}

		public void Add(BlinkableElement element)
		{
			if (!blinkableElements.ContainsKey(element.Identifier))
			{
				// The list is kept even after its last element is removed.
				blinkableElements.Add(element.Identifier, new List<BlinkableElement>());
			}

			blinkableElements[element.Identifier].Add(element);
		}

		public void Remove(BlinkableElement element)
		{
			if (blinkableElements.ContainsKey(element.Identifier))
			{
				blinkableElements[element.Identifier].Remove(element);
			}
		}

		public void StartBlink(string identifier)
		{
			// Unknown identifiers are ignored.
			if (!blinkableElements.ContainsKey(identifier))
			{
				return;
			}

			if (current.ContainsKey(identifier))
			{
				// A running group is stopped first, so current.Add does not throw on a duplicate
				// key and the elements restart from alpha zero.
				StopBlink(identifier);
			}

			// current stores the same list object as blinkableElements, so elements added or
			// removed later change what StopBlink walks through.
			current.Add(identifier, blinkableElements[identifier]);
			foreach (BlinkableElement element in current[identifier])
			{
				element.StartBlink();
			}
		}

		public void StopBlink(string identifier)
		{
			if (!current.ContainsKey(identifier))
			{
				return;
			}

			foreach (BlinkableElement element in current[identifier])
			{
				element.StopBlink();
			}

			current.Remove(identifier);
		}
	}
}
