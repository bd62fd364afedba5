/*
 * Clicking the attached button instantiates the serialized layout element prefab and pushes it
 * onto the first ScrollSnap found beneath the enclosing canvas.
 */
using UnityEngine;
using UnityEngine.UI;

public class AddElement : MonoBehaviour {
    [SerializeField] private LayoutElement layoutElementPrefab;

    public void Awake() {
        Button btn = GetComponent<Button>();
        btn.onClick.AddListener(() => {
            Canvas targetCanvas = GetComponentInParent<Canvas>();
            ScrollSnap snap = targetCanvas.GetComponentInChildren<ScrollSnap>();
            snap.PushLayoutElement(Instantiate(layoutElementPrefab));
        });
    }
}
