/*
 * Selects between normal play and tutorial mode.
 */
using UnityEngine;

public enum GameMode
{
	Normal,
	Tutorial
};
