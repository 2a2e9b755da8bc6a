/*
 * Records every Transform under a panel as a lowercased key of sibling index and full path, kept
 * in two parallel serializable lists. RecrodPanel fills the lists, and FindNode builds a
 * dictionary from them on its first call and then matches on a key's last segment.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// 记录预制件层级数据
/// 具体层级信息，已经预制件从业物件
/// </summary>
public class WPanelHierarchy : MonoBehaviour {
	public Dictionary<string, Transform> hierarchy2transform = new Dictionary<string, Transform>();

	public List<string> infoKeys = new List<string>();
	public List<Transform> infoValues = new List<Transform>();

	/// <summary>
	/// 找
	/// </summary>
	public Transform FindNode(string tfName){
        tfName = tfName.ToLower();
        // Built only while empty, so entries added to the lists after the first lookup are not
        // seen.
        if(hierarchy2transform.Count == 0)
        {
            for (int i = 0, max = infoKeys.Count; i < max; i++)
            {
                if (!hierarchy2transform.ContainsKey(infoKeys[i]))
                {
                    hierarchy2transform.Add(infoKeys[i], infoValues[i]);
                }
                else
                {
                    Debug.LogWarning("出现重复的Hierarchy 信息," + infoKeys[i]);
                }
            }
        }

        foreach (var item in hierarchy2transform)
        {
            // Checking after '|' matches a key whose path is a single name, e.g. "0|panel"; for
            // "2|canvas/shop/btnok", FindNode("BtnOK") matches after '/'.
            if (item.Key.EndsWith("/" + tfName) || item.Key.EndsWith("|" + tfName))
            {
                return item.Value;
            }
        }

		return null;
	}



	public void RecrodPanel(Transform tf,bool reset=false){
		if (reset) {
			infoKeys.Clear();
			infoValues.Clear();
		}

		infoKeys.Add((tf.GetSiblingIndex() + "|" + GetHierarchy(tf)).ToLower());

		infoValues.Add (tf);

		foreach (Transform item in tf) {
			RecrodPanel (item, false);
		}
	}

	/// <summary>
	/// 获取物件在展示Panel下的隔层级，得到一个唯一的标识符，但是不能存在重名的物件
	/// </summary>
	/// <returns>The hierarchy.</returns>
	/// <param name="tf">Tf.</param>
	private string GetHierarchy(Transform tf){

		if (tf == null) {
			return string.Empty;
		} else {
			string str = tf.name;
			while (tf.transform.parent != null) {
				tf = tf.parent;
				str = tf.name + "/" + str;
			}

			return str;
		}
	}

}
