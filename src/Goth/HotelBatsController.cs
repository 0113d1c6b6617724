/*
 * Periodically launches a small group of idle bats at a random height near the camera. Initialise
 * must run first: it reads the camera's orthographic size to build the vertical offset range and
 * arms the first timer, and until then Update does nothing. On each expiry, Update picks a bat
 * count from per-count probabilities. It places idle bats at one shared random height plus per-bat
 * offsets, flips them all together, triggers them and schedules the next launch.
 */
using System.Collections.Generic;
using CoreFramework;
using UnityEngine;

namespace Goth
{
    public sealed class HotelBatsController : MonoBehaviour
    {
        private const float k_lowerBoundsScale = 0.25f;

        [SerializeField]
        private List<HotelBatView> m_batViews = new List<HotelBatView>();

        private HotelCameraController m_cameraController;

        [SerializeField]
        private RangeFloat m_rangeTrigger = new RangeFloat(5f, 10f);

        [SerializeField]
        private List<float> m_numBatsProbability = new List<float>();

        [SerializeField]
        private List<Vector2> m_multiBatOffsets = new List<Vector2>();

        private float m_cameraOrthoSize;

        private RangeFloat m_offsetRange = new RangeFloat();

        private bool m_active;
        private float m_triggerTime;
        private readonly Vector3 k_scaleBatNormal = new Vector3(1.0f, 1.0f, 1.0f);
        private readonly Vector3 k_scaleBatFlipped = new Vector3(-1.0f, 1.0f, 1.0f);

        private void Awake()
        {

        }

        private void Update()
        {
            if (m_active && (Time.time > m_triggerTime))
            {
                int numBats = 0;

                // Counts are tried in order, and the first success at index i gives i + 1 bats;
                // with probabilities [0.2, 0.5], one bat has a 20% chance and two bats a 40%
                // chance.
                for (int i = 0; i < m_numBatsProbability.Count; i++)
                {
                    if (RandomUtils.IsRandomSuccess(m_numBatsProbability[i]))
                    {
                        numBats = i + 1;
                        break;
                    }
                }

                bool shouldFlip = RandomUtils.IsRandomSuccess(0.5f);
                Vector2 randomYPosition = GetRandomYInCameraBounds();

                int currentNumBats = 0;

                foreach (HotelBatView batView in m_batViews)
                {
                    if (batView.m_idle)
                    {
                        // Each launched bat takes the next entry of the offset list, so the list
                        // needs at least as many entries as bats launched in one go.
                        batView.transform.localPosition = randomYPosition + m_multiBatOffsets[currentNumBats];

                        if (shouldFlip)
                        {
                            batView.transform.localScale = k_scaleBatFlipped;
                        }
                        else
                        {
                            batView.transform.localScale = k_scaleBatNormal;
                        }
                        batView.Trigger();

                        currentNumBats++;

                        if (currentNumBats == numBats)
                        {
                            break;
                        }
                    }
                }

                // The next launch is a random delay from m_rangeTrigger after now, 5 to 10 seconds
                // with the default range.
                m_triggerTime = Time.time + m_rangeTrigger.GetRandomValueInBounds();
            }
        }

        public void Initialise(HotelCameraController cameraController)
        {
            m_cameraController = cameraController;
            m_cameraOrthoSize = m_cameraController.m_camera.orthographicSize;
            // The vertical range runs from a quarter of the ortho size below the camera up to a
            // full ortho size above it; with size 8 that is -2 to 8, added to the camera's local
            // y.
            m_offsetRange = new RangeFloat(-(m_cameraOrthoSize * k_lowerBoundsScale), m_cameraOrthoSize);

            m_active = true;
            m_triggerTime = Time.time + m_rangeTrigger.GetRandomValueInBounds();
        }

        private Vector2 GetRandomYInCameraBounds()
        {
            var randomY = Vector2.zero;
            randomY.y = m_offsetRange.GetRandomValueInBounds() + m_cameraController.transform.localPosition.y;
            return randomY;
        }
    }
}
