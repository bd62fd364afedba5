/*
 * Clicking the attached button calls PopLayoutElement on the first ScrollSnap found beneath the
 * canvas that encloses this object.
 */
using UnityEngine;
using UnityEngine.UI;

public class RemoveElement : MonoBehaviour {
    [SerializeField] private LayoutElement layoutElementPrefab;

    public void Awake() {
        Button btn = GetComponent<Button>();
        btn.onClick.AddListener(() => {
            Canvas targetCanvas = GetComponentInParent<Canvas>();
            ScrollSnap snap = targetCanvas.GetComponentInChildren<ScrollSnap>();
            snap.PopLayoutElement();
        });
    }
}
