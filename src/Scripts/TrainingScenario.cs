/*
 * Runs a list of training tasks twice, first in a guide phase and then again without it, advancing
 * one task each frame its completion check passes and marking the scenario complete after the
 * second pass.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class TrainingScenario : MonoBehaviour {
    public List<TrainingTask> tasks;

    public int taskIndex = 0;
    public bool isComplete = false;
    public bool isGuidePhase = true;

    /// <summary>
    /// Indexes tasks without a check, so tasks must be non-empty while the scenario runs.
    /// </summary>
    public virtual TrainingTask currTask {
        get {
            return tasks[taskIndex];
        }
    }


	// Use this for initialization
	void Start () 
    {
        taskIndex = 0;
        isGuidePhase = true;     
        isComplete = false;
    }
	
	void Update () {
        if(isComplete) {
        }
        else {
            executingScenario();
        }
    }

    public void startNewTask() 
    {
    }

    public bool executingScenario() 
    {
        if(isGuidePhase) {

            if(currTask.isTaskComplete()) {
                taskIndex++;

                if(taskIndex < tasks.Count) {
                    startNewTask();
                }
                else {
                    // Guide pass finished: restart from the first task for the unguided pass.
                    isGuidePhase = false;
                    taskIndex = 0;
                }
            }
        }
        else if(!isGuidePhase)
        {
            if(currTask.isTaskComplete()) 
            {
                taskIndex++;
                if(taskIndex < tasks.Count) {
                    startNewTask();
                }
                else {
                    isComplete = true;
                    // Only this path returns true.
                    return true;
                }
            }
        }
        return false;
     }
}
