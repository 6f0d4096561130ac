using UnityEngine;

public class SimpleFPSController : MonoBehaviour
{
    [Header("Movement Settings")]
    public float moveSpeed = 5f;
    public float lookSensitivity = 2f;
    public float gravity = -9.81f;

    [Header("References")]
    public Camera playerCamera;

    [HideInInspector] public bool isDialogueActive = false;

    private CharacterController controller;
    private Vector3 velocity;
    private float xRotation = 0f;

    void Start()
    {
        controller = GetComponent<CharacterController>();

        // Start game with a locked, hidden cursor for immersion
        SetCursorState(false);
    }

    void Update()
    {
        // 1. GROUNDING (Always run so the player doesn't hover/stick permanently)
        if (controller.isGrounded && velocity.y < 0)
        {
            // A small constant downward pull keeps isGrounded reliable instead of resetting to
            // zero.
            velocity.y = -2f;
        }

        // 2. JUMPING
        if (Input.GetButtonDown("Jump") && controller.isGrounded && !isDialogueActive)
        {
            // Derived from v = sqrt(2 h g) with h = 1, so about 4.43 at -9.81 gravity: a one unit
            // jump.
            velocity.y = Mathf.Sqrt(2f * -gravity);
        }

        // 3. APPLY GRAVITY & FALLING
        velocity.y += gravity * Time.deltaTime;
        controller.Move(velocity * Time.deltaTime);

        // Skip looking/moving/raycasting if a dialogue conversation is active
        if (isDialogueActive) return;

        // 4. MOUSE LOOK
        float mouseX = Input.GetAxis("Mouse X") * lookSensitivity;
        float mouseY = Input.GetAxis("Mouse Y") * lookSensitivity;

        xRotation -= mouseY;
        // Clamping at ±90 stops the camera flipping over the top or bottom.
        xRotation = Mathf.Clamp(xRotation, -90f, 90f);
        // Pitch goes on the camera only and yaw on the body, so movement stays level.
        playerCamera.transform.localRotation = Quaternion.Euler(xRotation, 0f, 0f);
        transform.Rotate(Vector3.up * mouseX);

        // 5. WASD MOVEMENT
        float moveX = Input.GetAxis("Horizontal");
        float moveZ = Input.GetAxis("Vertical");
        Vector3 moveDir = transform.right * moveX + transform.forward * moveZ;
        controller.Move(moveDir * moveSpeed * Time.deltaTime);

        // 6. TALKING (Left Mouse Button)
        if (Input.GetMouseButtonDown(0))
        {
            Ray ray = new Ray(playerCamera.transform.position, playerCamera.transform.forward);

            // Talking only works within 4 units, and the collider hit must carry the DialogueNPC
            // itself.
            if (Physics.Raycast(ray, out RaycastHit hit, 4f))
            {
                DialogueNPC npc = hit.collider.GetComponent<DialogueNPC>();
                if (npc != null)
                {
                    npc.Interact();
                }
            }
        }
    }

    // Call this from your NPC / Dialogue scripts to free or lock the mouse cursor
    public void ToggleDialogueState(bool active)
    {
        isDialogueActive = active;
        // Dialogue on frees the cursor so UI can be clicked; off locks it again for looking.
        SetCursorState(active);
    }

    private void SetCursorState(bool freeMouse)
    {
        if (freeMouse)
        {
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
        }
        else
        {
            Cursor.lockState = CursorLockMode.Locked;
            Cursor.visible = false;
        }
    }
}
