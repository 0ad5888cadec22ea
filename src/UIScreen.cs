public class UIScreen : UnityEngine.MonoBehaviour {
	
    /// <summary>
	/// Lista de animaciones a aplicar en la pantalla
	/// </summary>
	public System.Collections.Generic.List<UITweener> screenAnimations;
    /// <summary>
	/// Lista de GameObjects a los que no se les aplica animaciones
	/// </summary>
	public System.Collections.Generic.List<UnityEngine.GameObject> screenNotAnimated;

    /// <summary>
    /// Diferentes comportamientos de animacion que pueden tener las pantallas
    /// </summary>
    [System.Serializable]
    public class ScreenAnimationBehaviour
    {
        public UITweener screenAnimation;
        public float OpenDuration;
        public float closeDuration;
        private bool isOpen = false;

        /// <summary>
        /// Alterna el estado de la animacion y asigna su duracion
        /// </summary>
        public void Toggle()
        {
            // This flag flips on every call, so its parity has to match the screen's open state.
            // Open, Hide and Close each toggle exactly once, and only after their early-return
            // checks.
            isOpen = !isOpen;
            screenAnimation.duration = (isOpen) ? OpenDuration : closeDuration;
        }    
    }

    public System.Collections.Generic.List<ScreenAnimationBehaviour> differentScreenAnimations;

	/// <summary>
	/// Evento para notificar cuando se abre la pantalla
	/// </summary>
	public event System.Action<UIScreen> OnScreenOpened;
	/// <summary>
	/// Evento para notificar cuando se cierra la pantalla
	/// </summary>
	public event System.Action<UIScreen> OnScreenClosed;

	/// <summary>
	/// Estado de la pantalla
	/// </summary>
	/// <value><c>true</c> if this instance is open; otherwise, <c>false</c>.</value>
	public bool IsOpen
	{
		// This returns the screen's own flag, not the private flags inside
		// ScreenAnimationBehaviour.
		get { return isOpen; }
	}

    // Obtiene la duracion de la animacion de apertura de la pantalla.
    public float OpenAnimationTime
    {
        get {
            float maxTime = 0;
            foreach (UITweener t in screenAnimations)
            {
                // The tween's delay counts toward the wait. For example, duration 0.3 and delay
                // 0.2 give 0.5. A behaviour with OpenDuration 0.4 would not raise that, because
                // behaviour entries add no delay.
                if (t.duration + t.delay > maxTime)
                {
                    maxTime = t.duration + t.delay;
                }
            }
            foreach (ScreenAnimationBehaviour s in differentScreenAnimations)
            {
                if (s.OpenDuration > maxTime)
                {
                    maxTime = s.OpenDuration;
                }
            }
            return maxTime;
        }
    }

    // Obtiene la duracion de la animacion de cierre de la pantalla.
    public float CloseAnimationTime
    {
        get
        {
            float maxTime = 0;
            
            foreach (UITweener t in screenAnimations)
            {
                if (t.duration + t.delay > maxTime)
                {
                    maxTime = t.duration + t.delay;
                }
            }
            foreach (ScreenAnimationBehaviour s in differentScreenAnimations)
            {
                if (s.closeDuration > maxTime)
                {
                    maxTime = s.closeDuration;
                }
            }
            return maxTime;
        }
    }

    public System.Collections.Generic.List<UnityEngine.Transform> interfaceAjustbleItems;

    public float ajustmentAmount;

    public string assetBundlePath;

    protected System.Collections.Generic.List<UnityEngine.Vector3> ajustbleItemsInitPosition;

	protected bool isOpen = false;

	protected bool isAnimating = false;

	protected bool backPressed = false;

	/// <summary>
	/// Cuando se crea la instancia del Screen los gameObjects que no se animan quedan desactivados
	/// </summary>
	protected virtual void Awake() {
		// Desactivar los gameObjects que no se animaran.
		foreach (UnityEngine.GameObject item in screenNotAnimated) {
			// Non-animated parts start hidden and are shown only by an Open that has tweens.
			item.SetActive(false);
		}
	}

	// Update is called once per frame
	protected virtual void Update () {
		UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.Escape);
	}

	/// <summary>
	/// Despliega la pantalla
	/// </summary>
	public virtual void Open() {

        // Guardar las posiciones iniciales de los items ajustables
        if (ajustbleItemsInitPosition == null) {
            // The start positions are captured only on the first Open. Items added to
            // interfaceAjustbleItems later have no entry and would overrun
            // ajustbleItemsInitPosition.
            ajustbleItemsInitPosition = new System.Collections.Generic.List<UnityEngine.Vector3>();
            foreach (UnityEngine.Transform item in interfaceAjustbleItems) {
                ajustbleItemsInitPosition.Add(item.localPosition);
            }
        } 

        // Mostrar el gameObject de la pantalla aunque el screen este apagado en el editor
        gameObject.SetActive(true);
		// Para detector cuando un usuario vuelva a presionar el botones Vuelta.
		backPressed = false;

        UnityEngine.Debug.Log("ajustmentAmount " + ajustmentAmount);
        // Ejecutar las animaciones de despliegue.
        if (screenAnimations.Count > 0 || differentScreenAnimations.Count > 0) {
			// Si la pantalla ya estaba abierta terminar.
			if (isOpen) {
				// Returning before the toggles keeps each behaviour's flip count in step with the
				// screen's isOpen.
				return;
			}
			// A close still under way must not end this opening.
			StopCoroutine("WaitCloseAnimation");

            // Activa/Desactiva el comportamiento de la animacion
            foreach (ScreenAnimationBehaviour anim in differentScreenAnimations)
            {
                anim.Toggle();
            }
                // Ejecuta animaciones
                foreach (UITweener anim in screenAnimations) {
				anim.Toggle();
			}

			// Activar todos los gameObjects que no se animaran.
			foreach (UnityEngine.GameObject item in screenNotAnimated) {
				item.SetActive(true);
			}

			// Esperar a que terminen las animaciones.
			StartCoroutine(WaitOpenAnimation(OpenAnimationTime));
		}

        // Desplazar items de todo el canvas de la pantalla para ajustarlos a la pantalla actual, segun el ratio desplazamiento guardado en el load game
        if (interfaceAjustbleItems != null)
        {
            if (interfaceAjustbleItems.Count > 0)
            {
                AjustInterfaceWithInitialDisplacement();
            }
        }

        // This is set even when no tweens exist. In that case OnScreenOpened is not raised.
        isOpen = true;
	}


    protected void AjustInterfaceWithInitialDisplacement(bool useSaveGame = true)
    {
        if (useSaveGame)
        {
            // When useSaveGame is false, the value already stored in ajustmentAmount is used.
            ajustmentAmount = SaveGameVita.Instance.saveDataVita.data.screenDisplacement;
        }
        for( int i = 0; i < interfaceAjustbleItems.Count; i++)
        {
            UnityEngine.Transform intItem = interfaceAjustbleItems[i];
            // Position is always read from the first-Open snapshot, so reopening applies the
            // offset once instead of adding it again. The snapshot lists must stay index-aligned
            // with interfaceAjustbleItems.
            UnityEngine.Vector3 position = ajustbleItemsInitPosition[i];

            // Ajustar el centrado de la interfaz al ratio de los bordes negros que tiene la TV o determineda pantalla, con respecto al tamano de la pantalla en el que fue creada la interfaz, la interfaz es ajustada dinamicamente en la edicion y al abrir la pantalla
            float sign = UnityEngine.Mathf.Sign(position.x);
            // Mirrors the item away from the centre: with ajustmentAmount 15, x = -200 becomes
            // -215 and x = 200 becomes 215. Mathf.Sign returns 1 for 0, so an item at x = 0 moves
            // to 15.
            position.x += ajustmentAmount * sign;
            intItem.localPosition = position;

            // En el caso especial del grimorio,hay que actualizar la posicion Local del content, dado que espiera ser convocada para ejecutar ese codigo
            if (intItem.GetComponent<UISpellsContent>() != null)
            {
                // The spells content keeps its own local position, so it receives the shifted
                // value too.
                intItem.GetComponent<UISpellsContent>().InitLocalPosition = position;
            }
        }

    }

    /// <summary>
	/// Esconde la pantalla
	/// </summary>
	public virtual void Hide() {
		
		if (screenAnimations.Count > 0 || differentScreenAnimations.Count > 0) {
			// Desactivar todos los gameObjects que no se animaran.
			foreach (UnityEngine.GameObject item in screenNotAnimated) {
				// Non-animated objects are hidden before the isOpen check, so they disappear even
				// when the screen was already closed.
				item.SetActive(false);
			}

			// Si la pantalla ya estaba cerrada desactivar el gameobject
			if (!isOpen) {
				gameObject.SetActive(false);
				return;
			}
			
			// Actualizar el estado de la animacion.
			isOpen = false;
			isAnimating = true;

			// Ejecuta las animaciones.
            foreach (ScreenAnimationBehaviour anim in differentScreenAnimations)
            {
                anim.Toggle();
            }
                foreach (UITweener anim in screenAnimations) {
				anim.Toggle();
			}

			// Esperar a que terminen las animaciones.
			StartCoroutine("WaitCloseAnimation", CloseAnimationTime);
		}
		else {
			// Desactivar el gameObject de la pantalla.
			gameObject.SetActive(false);
			// Hide without tweens raises no OnScreenClosed.
			isOpen = false;
		}
	}


	/// <summary>
	/// Cierra la pantalla
	/// </summary>
	public virtual void Close() {
		// Ejecutar las animaciones de cierre.
		if (screenAnimations.Count > 0 || differentScreenAnimations.Count > 0) {
			// Si la pantalla ya estaba cerrada terminar.
			if (!isOpen) {
				gameObject.SetActive(false);
				return;
			}
			
			// Actualizar el estado de la animacion.
			isOpen = false;
			isAnimating = true;
            foreach (ScreenAnimationBehaviour anim in differentScreenAnimations)
            {
                anim.Toggle();
            }
                foreach (UITweener anim in screenAnimations) {
				anim.Toggle();
			}

			// Desactivar todos los gameObjects que no se animaran.
			foreach (UnityEngine.GameObject item in screenNotAnimated) {
				item.SetActive(false);
			}

			// Esperar a que terminen las animaciones.
			StartCoroutine("WaitCloseAnimation", CloseAnimationTime);
		}
		else {
			// Unlike Hide, this path leaves the GameObject active, but it does raise
			// OnScreenClosed.
			isOpen = false;

			// Notificar evento de pantalla cerrada.
			if (OnScreenClosed != null) {
				OnScreenClosed(this);
			}
		}
	}

	/// <summary>
	/// Esperar a que terminen las animaciones.
	/// </summary>
	/// <returns>The open animation.</returns>
	protected System.Collections.IEnumerator WaitOpenAnimation(float time) {

		// Unity stops this coroutine if the GameObject is deactivated first, and then
		// OnScreenOpened is never raised.
		yield return new UnityEngine.WaitForSeconds(time);

		// Desactivar las animaciones.
		foreach (UITweener anim in screenAnimations) {
			// Disabling the tweens after the wait stops them from playing again until the next
			// Toggle.
			anim.enabled = false;
		}

        // Desactivar las animaciones.
        foreach (ScreenAnimationBehaviour tween in differentScreenAnimations)
        {
            tween.screenAnimation.enabled = false;
        }

            // Salir del estado de animacion.
            isAnimating = false;

		// Notificar evento de pantalla abierta.
		if (OnScreenOpened != null) {
			OnScreenOpened(this);
		}
	}

	/// <summary>
	/// Esperar a que terminen las animaciones.
	/// </summary>
	/// <returns>The close animation.</returns>
	protected System.Collections.IEnumerator WaitCloseAnimation(float time) {

		// Unity stops this coroutine if the GameObject is deactivated during the wait, and then
		// OnScreenClosed is not raised.
		yield return new UnityEngine.WaitForSeconds(time);

		// Desactivar las animaciones.
		foreach (UITweener anim in screenAnimations) {
			anim.enabled = false;
		}

        // Desactivar las animaciones.
        foreach (ScreenAnimationBehaviour tween in differentScreenAnimations)
        {
            tween.screenAnimation.enabled = false;
        }

		// Salir del estado de animacion.
		isAnimating = false;

		// Notificar evento de pantalla cerrada.
		if (OnScreenClosed != null) {
			OnScreenClosed(this);
		}
	}

	/// <summary>
	/// Desactiva los gameObjects hijos con un tiempo de espera
	/// </summary>
	/// <returns>The children.</returns>
	/// <param name="time">Time.</param>
	protected System.Collections.IEnumerator DisableChildren(float time) {

		// The extra 0.1 seconds leaves a margin past the given animation time before the children
		// are deactivated.
		yield return new UnityEngine.WaitForSeconds(time + 0.1f);
		
		// Desactivar los hijos de la pantalla.
		for (int i = 0; i < transform.childCount; i++) {
			transform.GetChild(i).gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Notifica que la pantalla se abrio.
	/// </summary>
	protected void ScreenOpened() {
		// Behaves the same as NotifyScreenOpened.
		if (OnScreenOpened != null) {
			OnScreenOpened(this);
		}
	}

	/// <summary>
	/// Notifica que la pantalla se abrio.
	/// </summary>
	protected void NotifyScreenOpened() {
		// Notificar evento de pantalla abierta.
		if (OnScreenOpened != null) {
			OnScreenOpened(this);
		}
	}
}
