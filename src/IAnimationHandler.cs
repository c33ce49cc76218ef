/*
 * Coroutines a component supplies to play its show and hide animations.
 */
using UnityEngine;
using System.Collections;

public interface IAnimationHandler
{
	IEnumerator CoShowAnimation();
	IEnumerator CoHideAnimation();
}
