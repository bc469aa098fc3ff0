/*
 * Builds a grid of spike positions over this object's collider, keeps only the points inside one
 * of the SpikeAreas, and groups them into rows along X. After TimeBetweenWaves, a wave sweeps the
 * rows across the arena in TimeToTraverseArena seconds. At each point of a row, a spike is created
 * through FloorSpikeManager with probability ChanceForSpike. When the sweep passes the last row,
 * the wave ends and the next one is scheduled.
 */
using System.Collections.Generic;
using UnityEngine;

public class FloorSpikePlane : MonoBehaviour
{
    public FloorSpikeArea[] SpikeAreas;
    public float SpikePosOffsetX;
    public float SpikePosOffsetZ;
    public float TimeBetweenWaves;
    public float ChanceForSpike;
    public float TimeToTraverseArena;

    /// <summary>
    /// The time the last whole row interval was used up. It advances only in steps of one row
    /// interval.
    /// </summary>
    private float _timeToTriggerNextSpikeRow;
    private float _timeToTriggerNextWave;
    private bool _isWaveActive;
    private int _rowIndex;
    private float _rowIndexIncreasePerSecond;
    /// <summary>
    /// The outer index is the X column swept as one row. The inner list holds that column's points
    /// that fell inside a spike area, so a row may be empty.
    /// </summary>
    private List<List<Vector3>> _spikePositions;

    private void Start()
    {
        _timeToTriggerNextWave = Time.time + TimeBetweenWaves;

        _spikePositions = new List<List<Vector3>>();
        Bounds groundBounds = GetComponent<Collider>().bounds;
        Bounds[] spikeAreaBounds = new Bounds[SpikeAreas.Length];
        for (int i = 0; i < SpikeAreas.Length; i++)
        {
            spikeAreaBounds[i] = SpikeAreas[i].GetComponent<Collider>().bounds;
        }

        float minX = groundBounds.min.x + SpikePosOffsetX;
        float maxX = groundBounds.max.x - SpikePosOffsetX;

        float minZ = groundBounds.min.z + SpikePosOffsetZ;
        float maxZ = groundBounds.max.z - SpikePosOffsetZ;

        // Example: ground from 0 to 20 with an offset of 2 gives minX 2, maxX 18 and round(16 / 2)
        // = 8 points at 2, 4, ..., 16.
        int numPointsX = Mathf.RoundToInt((maxX - minX) / SpikePosOffsetX);
        int numPointsZ = Mathf.RoundToInt((maxZ - minZ) / SpikePosOffsetZ);

        for (int numX = 0; numX < numPointsX; numX++)
        {
            List<Vector3> currentRow = new List<Vector3>();
            _spikePositions.Add(currentRow);

            for (int numZ = 0; numZ < numPointsZ; numZ++)
            {
                // Y is fixed at 0, so a spike area's bounds must include y = 0 for a point to be
                // kept.
                Vector3 currentPos = new Vector3(minX + numX * SpikePosOffsetX, 0, minZ + numZ * SpikePosOffsetZ);
                if (isPositionContainedInSpikeAreas(spikeAreaBounds, currentPos))
                {
                    currentRow.Add(currentPos);
                }
            }
        }

        // Example: 8 rows over 4 s gives 2 rows per second, one row every 0.5 s.
        _rowIndexIncreasePerSecond = numPointsX / TimeToTraverseArena;
    }

    private bool isPositionContainedInSpikeAreas(Bounds[] spikeAreaBounds, Vector3 pos)
    {
        for (int i = 0; i < spikeAreaBounds.Length; i++)
        {
            if (spikeAreaBounds[i].Contains(pos))
            {
                return true;
            }
        }

        return false;
    }

    private void Update()
    {
        if (!_isWaveActive)
        {
            if (Time.time > _timeToTriggerNextWave) // only start wave after some time
            {
                _rowIndex = 0;
                // Starts the row clock now, so the first row fires after one row interval.
                _timeToTriggerNextSpikeRow = Time.time;
                _isWaveActive = true;
            }
            else
            {
                return;
            }
        }

        // Counts the whole row intervals that have passed and advances the clock only by those
        // intervals, so a leftover fraction carries into the next frame. Example: at 2 rows per
        // second, 1.3 s elapsed gives 2 rows, the clock advances 1.0 s and 0.3 s carries over.
        int numRows = Mathf.FloorToInt((Time.time - _timeToTriggerNextSpikeRow) * _rowIndexIncreasePerSecond);
        _timeToTriggerNextSpikeRow += numRows / _rowIndexIncreasePerSecond;
        for (int i = 0; i < numRows; i++)
        {
            _rowIndex++;
            // Past the last row the wave ends. Any remaining iterations in this frame only push
            // the next wave time.
            if (_rowIndex >= _spikePositions.Count)
            {
                _isWaveActive = false;
                _timeToTriggerNextWave = Time.time + TimeBetweenWaves;
            }
            else
            {
                for (int numZ = 0; numZ < _spikePositions[_rowIndex].Count; numZ++)
                {
                    // Each point rolls on its own, so ChanceForSpike 0.3 spawns about 30% of a
                    // row's points.
                    if (Random.Range(0f, 1f) < ChanceForSpike)
                    {
                        Singleton<FloorSpikeManager>.Instance.CreateFloorSpikeAt(_spikePositions[_rowIndex][numZ]);
                    }
                }
            }
        }

    }
}
