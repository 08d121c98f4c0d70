/*
 * Feeds mouse input into ECS. Start enables the input actions and creates one entity holding
 * MouseInputData. Each frame, Update overwrites that component with the tap state and a camera ray
 * through the cursor. OnDestroy disposes the actions.
 */
using Unity.Entities;
using UnityEngine;

namespace input
{
    public class MouseInput : MonoBehaviour
    {
        public Camera Camera;
        private Entity _mouseInputEntity;
        private settings.InputActions _inputActions;

        private void Start()
        {
            _inputActions = new settings.InputActions();
            _inputActions.Enable();

            EntityManager entityManager = World.DefaultGameObjectInjectionWorld.EntityManager;
            _mouseInputEntity = entityManager.CreateEntity(typeof(MouseInputData));
        }

        private void Update()
        {
            Ray cameraRay = Camera.ScreenPointToRay(Input.mousePosition);
            EntityManager entityManager = World.DefaultGameObjectInjectionWorld.EntityManager;
            // A tap value of 0.5 or more counts as pressed: 1.0 gives true, 0 gives false. Each
            // frame replaces the whole component.
            var component = new MouseInputData
            {
                MouseDown = (_inputActions.Game.Tap.ReadValue<float>()) >= 0.5f,
                RayOrigin = cameraRay.origin,
                RayDirection = cameraRay.direction
            };
            entityManager.SetComponentData(_mouseInputEntity, component);
        }

        private void OnDestroy()
        {
            _inputActions.Dispose();
        }
    }
}
