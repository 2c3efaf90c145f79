/*
 * Contract for returning a Texture looked up by an image name string.
 */
using UnityEngine;

public interface EHtml_ImageLookup_Base {
    Texture GetImage(string imageName);
}
