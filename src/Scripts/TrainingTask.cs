/*
 * One training goal; the base completion check always returns false.
 */
using System;
using UnityEngine;

[System.Serializable]
public class TrainingTask {
    public string goalDescription;
    public string[] allowedOptions;

     public virtual bool isTaskComplete() {
        return false;
    }
}
